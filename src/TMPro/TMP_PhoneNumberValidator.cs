/*
 * Shapes digit-only input into the form "(123) 456-7890" as a TextMeshPro input validator.
 * Characters other than digits are rejected. A digit is appended along with whatever punctuation
 * the current text length calls for, and the caret position is set to match. Every call also
 * writes a debug log message.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace TMPro
{

    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            // Returning the null character is how this validator rejects a character.
            if ((ch >= '0' && ch <= '9') == false)
                return (char)0;

            int length = text.Length;
            // Every case assigns pos, but only the case where i equals the current length appends
            // text. Because that case is the last one the loop reaches, its pos is the value that
            // remains. At length 14 there is no case 14, so case 13 leaves pos at 14 and nothing
            // is appended.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    case 0: // First number
                        // Empty text example: typing '1' gives "(1" with the caret at 2.
                        if (i == length) text = "(" + ch.ToString();
                        pos = 2;
                        break;
                    case 1:
                        if (i == length) text += ch.ToString();
                        pos = 2;
                        break;
                    case 2:
                        if (i == length) text += ch.ToString();
                        pos = 3;
                        break;
                    case 3:
                        // Example: "(12" plus '3' gives "(123) ", length 6, caret 6, so the next
                        // digit lands in case 6.
                        if (i == length) text += ch.ToString() + ")" + " ";
                        pos = 6;
                        break;
                    case 4:
                        // Covers text that ends right after the area code without the closing
                        // bracket. For example, "(123" plus '4' becomes "(123) 4".
                        if (i == length) text += ") " + ch.ToString();
                        pos = 7;
                        break;
                    case 5:
                        if (i == length) text += " " + ch.ToString();
                        pos = 7;
                        break;
                    case 6:
                        if (i == length) text += ch.ToString();
                        pos = 7;
                        break;
                    case 7:
                        if (i == length) text += ch.ToString();
                        pos = 8;
                        break;
                    case 8:
                        // Example: "(123) 45" plus '6' gives "(123) 456-" with the caret at 10,
                        // just past the dash.
                        if (i == length) text += ch.ToString() + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length) text += "-" + ch.ToString();
                        pos = 11;
                        break;
                    case 10:
                        if (i == length) text += ch.ToString();
                        pos = 11;
                        break;
                    case 11:
                        if (i == length) text += ch.ToString();
                        pos = 12;
                        break;
                    case 12:
                        if (i == length) text += ch.ToString();
                        pos = 13;
                        break;
                    case 13:
                        if (i == length) text += ch.ToString();
                        pos = 14;
                        break;
                }
            }

            return ch;
        }
    }
}
