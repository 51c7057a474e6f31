/*
 * Decoder fallback that gives each decoding pass a new CustomDecoderFallbackBuffer built from the
 * stored default string, allowing at most two replacement characters per fallback.
 */
namespace RoboSync {
    public class CustomDecoderFallback : System.Text.DecoderFallback {
        public string DefaultString;

        public CustomDecoderFallback() : this("*") {
        }

        public CustomDecoderFallback(string defaultString) {
            DefaultString = defaultString;
        }

        public override System.Text.DecoderFallbackBuffer CreateFallbackBuffer() {
            return new CustomDecoderFallbackBuffer(DefaultString);
        }

        public override int MaxCharCount {
            get { return 2; }
        }
    }
}
