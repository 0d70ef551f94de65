using System.Collections.Generic;
using System.Drawing;

using Obnevio.RepositoryAccess;
using Obnevio.Serialization;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.Annotations.TextAnnotation
{
    public static class LocationHelpers
    {
        /// <summary>
        /// Creates a list of start and end locations for the words from the text buffer
        /// </summary>
        /// <param name="text">The text buffer to obtain words from.</param>
        /// <returns>A list of the start and end locations for the words in the input text.</returns>
        public static List<Pair<int, int>> GetWordTextLocs(string text)
        {
            // Returns inclusive start and end character indices, one pair per word, in text order.
            // For "ab, c" this gives (0,1) and (4,4). For "x日y" it gives (0,0), (1,1), (2,2).
            List<Pair<int, int>> wordTextLocs = new List<Pair<int, int>>();

            bool startedWord = false;
            bool textChar;
            int start = 0;

            for (int i = 0; i < text.Length; ++i)
            {
                char curr = text[i];
                bool currCJK = IsCJKCharacter(curr);
                // A CJK character ends any running word and is never joined into a longer word. It
                // gets its own single-character pair below.
                textChar = IsTextCharacter(curr) && !currCJK;

                if (startedWord && !textChar)
                {
                    startedWord = false;
                    wordTextLocs.Add(new Pair<int, int>(start, i - 1));                
                }
                else if (!startedWord && textChar)
                {
                    start = i;
                    startedWord = true;
                }

                // Handles CJK words, each character gets its own location
                if (currCJK)
                {
                    wordTextLocs.Add(new Pair<int, int>(i, i));
                }
            }

            // Add in last word
            if (startedWord)
            {
                // A word that runs to the end of the text has no terminating character, so it is
                // closed here.
                wordTextLocs.Add(new Pair<int, int>(start, text.Length - 1));
            }

            return wordTextLocs;
        }

        /// <summary>
        /// Creates a list of rectangles from the ".loc" file.
        /// </summary>
        /// <param name="locPath">Path of the ".loc" file</param>
        /// <returns>A list of rectangles</returns>
        public static List<Rectangle> GetWordImageLocs(string locPath)
        {
            // Each 8-byte record holds four little-endian unsigned 16-bit values: left, top,
            // width, height. The bytes 10 0 20 0 30 0 5 0 give X=10, Y=20, Width=30, Height=5.
            List<Rectangle> wordImageLocs = new List<Rectangle>();

            using (System.IO.FileStream fs = new System.IO.FileStream(locPath, System.IO.FileMode.Open))
            {
                long locFileSize = fs.Length;

                byte[] buffer = new byte[8];
                for (long currByte = 0; currByte < locFileSize; currByte += 8)
                {
                    fs.Read(buffer, 0, 8);

                    int left = buffer[0] + buffer[1] * 256;
                    int top = buffer[2] + buffer[3] * 256;
                    int right = left + buffer[4] + buffer[5] * 256;
                    int bottom = top + buffer[6] + buffer[7] * 256;

                    Rectangle r = new Rectangle();
                    r.X = left;
                    r.Y = top;
                    r.Height = bottom - top;
                    r.Width = right - left;

                    wordImageLocs.Add(r);
                }

                return wordImageLocs;
            }
        }

        // Checks if character is a valid text character
        private static bool IsTextCharacter(char input)
        {
            // Below 178, '@' also counts as a word character, so "a@b" is one word. Above that,
            // the listed code points are letters or digits to char but are not treated as word
            // characters.
            if (input < (char)178)
            {
                return (char.IsLetterOrDigit(input) || input == '@');
            }
            else
            {
                return (char.IsLetterOrDigit(input) &&
                    input != (char)178 &&
                    input != (char)179 &&
                    input != (char)185 &&
                    input != (char)402 &&
                    input != (char)131 &&
                    input != (char)170 &&
                    input != (char)181 &&
                    input != (char)186);
            }
        }

        // Checks if a character falls within the CJK Unicode range
        private static bool IsCJKCharacter(char input)
        {
            // The following ranges of characters are designated as CJK in our current OCR engine
            return (((input >= (char)0x2E80) && (input <= (char)0x2FFF)) ||
                  ((input >= (char)0x3040) && (input <= (char)0x31BF)) ||
                  ((input >= (char)0x31F0) && (input <= (char)0xA4CF)) ||
                  ((input >= (char)0xAC00) && (input <= (char)0xD7AF)) ||
                  ((input >= (char)0xF900) && (input <= (char)0xFAFF)) ||
                  ((input >= (char)0xFF66) && (input <= (char)0xFF9D)) ||
                  ((input >= (char)0xFFA1) && (input <= (char)0xFFDC)));
        }
    }
}
