/*
 * Copies an array into a two-dimensional array along its first dimension.
 */
namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class ArrayExtensions
    {
        public static void FillRow<T>(this T[,] array, int row, int startIndex, T[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                // row stays the second index.
                array[startIndex + i, row] = values[i];
            }
        }
    }
}
