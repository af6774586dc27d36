// Stand-in for Unitilities.Tuples.Tuple2 (the Unitilities library is not here): a mutable pair of values.
namespace Unitilities.Tuples
{
    public class Tuple2<T1, T2>
    {
        public T1 first;
        public T2 second;

        public Tuple2(T1 first, T2 second)
        {
            this.first = first;
            this.second = second;
        }
    }
}
