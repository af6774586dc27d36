namespace _WildCity.Data
{
    // The GSAnimalConfig rows, in their order (saved as numbers; names are looked up in the tables).
    public enum AnimalType
    {
        /// <summary>
        /// Tiger is 0. Inserting or reordering entries changes the meaning of every saved value
        /// after it.
        /// </summary>
        Tiger,
        Panda,
        Penguin,
        Beatbuddy,
        Dino,
        Giraffe,
        Gazelle,
        Kangaroo,
        Parrot,
        Elephant,
        Koala,
        Chameleon,
        Lion,
        Icebear,
        Turtle,
        Hippo,
        Flamingo,
        AntEater,
        Seal,
        Toucan,
        Peacock,
        Rhino,
        Reindeer
    }
}
