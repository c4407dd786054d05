namespace BrisaVo.Core.Calibration
{

    /// <summary>
    /// Исключает из анализа точки, лежащие на границе матрицы.
    /// </summary>
    public class PerimeterAnalyzer
    {
        public PerimeterAnalyzer() {}

        /// <summary>
        /// Создает новую матрицу, которая получена путем исключения всех точек, находящихся на границе
        /// </summary>
        /// <param name="matrix">Исходная матрица</param>
        /// <returns></returns>
        public bool[,] ExcludePerimeterPoints(bool[,] matrix)
        {
            // Dimension 0 is treated as rows and dimension 1 as columns.
            var rowCount = matrix.GetLength(0);
            var colCount = matrix.GetLength(1);

            var result = new bool[rowCount, colCount];
            // The border cells are never copied, so they stay false; a matrix with fewer than 3
            // rows or columns comes back all false.
            for (var y = 1; y < rowCount - 1; y++)
                for (var x = 1; x < colCount - 1; x++)
                {
                    result[y, x] = matrix[y, x];
                }

            return result;
        }

    }

}
