/*
 * Defines an IOException subtype that can be created with or without a message.
 */
namespace ComponentAce.Compression.Libs.zlib {
    public class ZStreamException : System.IO.IOException {
        public ZStreamException() {
        }

        public ZStreamException( string s )
            : base( s ) {
        }
    }
}
