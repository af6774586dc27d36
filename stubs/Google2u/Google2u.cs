// Stand-in for the Google2u runtime interfaces (the Google2u asset is not here); the generated tables in src implement them.
namespace Google2u
{
    public interface IGoogle2uRow
    {
    }

    public interface IGoogle2uDB
    {
        IGoogle2uRow GetGenRow(string rowString);
    }
}
