/*
 * Validates an INN by its length and check digits, computing a weighted digit sum for each control
 * position.
 */
using System.Linq;

namespace GALRIRIX.BLL
{
    public static class CustomValidation
    {
        /// <summary>
        /// ИНН: 10 цифр (организация) или 12 цифр (физическое лицо) с верными контрольными цифрами
        /// </summary>
        public static bool IsValidINN(string inn)
        {
            if (string.IsNullOrEmpty(inn) || !inn.All(char.IsDigit))
                return false;
            int[] d = inn.Select(c => c - '0').ToArray();
            if (d.Length == 10)
                return CheckDigit(d, new[] { 2, 4, 10, 3, 5, 9, 4, 6, 8 }) == d[9];
            if (d.Length == 12)
                return CheckDigit(d, new[] { 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 }) == d[10]
                    && CheckDigit(d, new[] { 3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 }) == d[11];
            return false;
        }

        private static int CheckDigit(int[] digits, int[] weights)
        {
            // Weighted sum of the leading digits, taken mod 11 and then mod 10; e.g. a sum of 120
            // gives 120 % 11 = 10, then 0.
            return weights.Select((w, i) => w * digits[i]).Sum() % 11 % 10;
        }
    }
}
