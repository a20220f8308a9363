/*
 * Decodes a stream of Base64 text that may hold several padded Base64 runs back to back, and
 * writes the decoded bytes to a second stream. The input is read whole and each run that ends in
 * '=' padding is decoded on its own. Any decoding error makes the method return false.
 */
using System;
using System.IO;

#pragma warning disable CS1591
namespace Suite.Device.MiniDataLogger 
{
    internal static class Base64Decoder
    {
        public static bool Decode(Stream base64Stream, Stream binaryStream)
        {
            int base64StreamLength = (int)base64Stream.Length;
            int base64CharArrayLength = 0;
            bool ok = true;
            
            char[] base64CharArray = new char[base64StreamLength];
            while(base64Stream.Position < base64StreamLength) {
                // Each byte becomes one char, so the input is expected to be single-byte text.
                base64CharArray[base64CharArrayLength++] = (char)base64Stream.ReadByte();
            }
            
            try {
                int offs = 0;
                for(int i = 1; i < base64StreamLength; i++) {
                    // A new run starts where a non-'=' char follows '='. For "QQ==QkM=" the split
                    // falls at i=4, so "QQ==" is decoded here and "QkM=" is left for the tail
                    // decode.
                    if(base64CharArray[i] != '=' && base64CharArray[i-1] == '=') {
                        byte[] data = Convert.FromBase64CharArray(base64CharArray, offs, i - offs);
                        foreach(byte b in data) {
                            binaryStream.WriteByte(b);
                        }
                        offs = i;
                    }
                }
                byte[] lastdata = Convert.FromBase64CharArray(base64CharArray, offs, base64StreamLength - offs);
                foreach(byte b in lastdata) {
                    binaryStream.WriteByte(b);
                }
            } catch(Exception) {
                ok = false;
            }
            return ok;
        }
    }
}
#pragma warning restore CS1591
