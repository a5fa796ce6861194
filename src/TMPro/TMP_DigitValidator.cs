using TMPro;

namespace TMPro
{
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function for only whole digits (0 - 9)
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Check if the character is a digit (0 - 9)
            if (ch >= '0' && ch <= '9')
            {
                // Only ASCII 0 to 9 pass, so signs and decimal points are refused. A returned zero
                // char rejects the input.
                pos += 1;
                return ch;
            }

            // Invalid character
            return (char)0;
        }
    }
}
