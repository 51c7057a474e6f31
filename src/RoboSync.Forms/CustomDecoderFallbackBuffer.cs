/*
 * Decoder fallback buffer that replaces an undecodable byte 136 followed by an ASCII digit or
 * space with two characters: ｴ and that second byte read as a character. Any other undecodable
 * bytes are refused, so they yield no replacement.
 */
namespace RoboSync {
    public class CustomDecoderFallbackBuffer : System.Text.DecoderFallbackBuffer {
        private string charsToReturn;
        private string defaultstring;
        private int length = -1;
        private int index = -1;
        public CustomDecoderFallbackBuffer(string d) {
            defaultstring = d;
        }
        public override bool Fallback(byte[] b, int i) {
            // A new fallback is refused while characters from the previous one are still pending.
            // At the start both fields are -1, so the first call passes.
            if (index < length) {
                return false;
            }
            // Matches only byte 136 followed by an ASCII digit or space; a shorter b is refused.
            if ((b.Length > 1) && (b[0] == 136) && (((b[1] >= 48) && (b[1] <= 57)) || (b[1] == 32))) { // 8+number
                // For example, bytes 136 and 53 give "ｴ5", so length becomes 2.
                charsToReturn = "ｴ" + ((char)b[1]);
                length = charsToReturn.Length;
                index = 0;
                return true;
            }
            return false;
        }
        public override char GetNextChar() {
            // Returning '\0' once every pending character has been served tells the decoder the
            // buffer is empty.
            if (index == length) {
                return '\0';
            }
            return charsToReturn[index++];
        }

        public override bool MovePrevious() {
            if (index > 0) {
                index--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Before the first match, index and length are both -1, so this reports 0.
        /// </summary>
        public override int Remaining {
            get {
                if (index >= length) {
                    return 0;
                }
                return length - index;
            }
        }

        public override void Reset() {
            // Moving index to the end drops the pending characters, which also lets the next
            // Fallback call through.
            index = length;
        }
    }
}
