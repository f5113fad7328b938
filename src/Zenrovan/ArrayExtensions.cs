namespace Zenrovan
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Swaps the elements at the two indices
        /// </summary>
        public static void Swap<T>(this T[] array, int a, int b)
        {
            T temp = array[a];
            array[a] = array[b];
            array[b] = temp;
        }
    }
}
