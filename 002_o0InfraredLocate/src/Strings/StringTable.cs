/*
 * Holds a table of text values that are decoded lazily from one byte array. The static constructor
 * allocates a 32-slot cache and decodes the whole array in place once. Each accessor then returns
 * its cached slot, or calls Load to build the string from a fixed byte range. The accessors share
 * both the cache and the decoded array, so after a slot is first filled, later calls return that
 * same cached string. Other classes use these values as error messages, color names, preference
 * keys and log fragments.
 */
namespace Strings
{
    /// <summary>
    /// Every accessor pairs a cache slot with a byte range. The ranges are contiguous, so each
    /// offset equals the previous offset plus its count.
    /// </summary>
    internal class StringTable
    {
        /// <summary>
        /// After the static constructor finishes, this array holds the decoded bytes. Load reads
        /// UTF-8 slices from it, so offsets and counts are byte positions, not character positions.
        /// </summary>
        internal static byte[] encodedBytes;
        /// <summary>
        /// There is one slot per accessor, indexed 0 to 31. A null slot means that string has not
        /// been loaded yet.
        /// </summary>
        internal static string[] cache;

        /// <summary>
        /// Decodes count bytes starting at offset as UTF-8, stores the result in slot index and
        /// returns it. For example, String1 starts at 14 because String0 covers bytes 0 to 13.
        /// </summary>
        private static string Load(int index, int offset, int count)
        {
            var text = System.Text.Encoding.UTF8.GetString(encodedBytes, offset, count);
            cache[index] = text;
            return text;
        }

        /// <summary>
        /// The ?? operator checks the cache first, so Load runs only while the slot is still null.
        /// </summary>
        public static string String0() => cache[0] ?? Load(0, 0, 14);

        public static string String1() => cache[1] ?? Load(1, 14, 20);

        public static string String2() => cache[2] ?? Load(2, 34, 10);

        public static string String3() => cache[3] ?? Load(3, 44, 48);

        public static string String4() => cache[4] ?? Load(4, 92, 12);

        public static string String5() => cache[5] ?? Load(5, 104, 12);

        public static string SizeMatrixError() => cache[6] ?? Load(6, 116, 26);

        public static string MultiplyError() => cache[7] ?? Load(7, 142, 25);

        public static string String8() => cache[8] ?? Load(8, 167, 56);

        public static string String9() => cache[9] ?? Load(9, 223, 36);

        public static string NullColorName() => cache[10] ?? Load(10, 259, 4);

        public static string MergeSizeError() => cache[11] ?? Load(11, 263, 31);

        public static string OverlaySizeError() => cache[12] ?? Load(12, 294, 31);

        public static string Red() => cache[13] ?? Load(13, 325, 3);

        public static string Green() => cache[14] ?? Load(14, 328, 5);

        public static string Blue() => cache[15] ?? Load(15, 333, 4);

        public static string Black() => cache[16] ?? Load(16, 337, 5);

        public static string White() => cache[17] ?? Load(17, 342, 5);

        public static string Yellow() => cache[18] ?? Load(18, 347, 6);

        public static string Cyan() => cache[19] ?? Load(19, 353, 4);

        public static string Magenta() => cache[20] ?? Load(20, 357, 7);

        public static string HashIdKey() => cache[21] ?? Load(21, 364, 27);

        public static string NowIdKey() => cache[22] ?? Load(22, 391, 23);

        public static string LastIdKey() => cache[23] ?? Load(23, 414, 23);

        public static string DelIdKey() => cache[24] ?? Load(24, 437, 28);

        public static string DaysFromStartLog() => cache[25] ?? Load(25, 465, 10);

        public static string DaysFromLastLog() => cache[26] ?? Load(26, 475, 9);

        public static string RandomIndexLog() => cache[27] ?? Load(27, 484, 4);

        public static string VersionLog() => cache[28] ?? Load(28, 488, 4);

        public static string CheckStartedLog() => cache[29] ?? Load(29, 492, 8);

        public static string GeneratedLog() => cache[30] ?? Load(30, 500, 8);

        /// <summary>
        /// The final range ends at byte 509 (508 + 1), so the array must hold at least 509 bytes or
        /// GetString throws for this slot.
        /// </summary>
        public static string TimeFormat() => cache[31] ?? Load(31, 508, 1);

        static StringTable()
        {
            // The size 32 matches the highest index, 31, used by TimeFormat. Adding another
            // accessor needs a larger array.
            cache = new string[32];
            encodedBytes = new byte[]
            {
                233, 202, 197, 204, 220, 206, 224, 194, 193, 194, 212, 200,
                201, 201, 255, 222, 138, 198, 148, 153, 197, 142, 193, 145, 146, 200, 130, 204, 154, 151, 207, 134,
                247, 214, 160, 242, 190, 242, 160, 173, 249, 178, 253, 168, 221, 175, 255, 181, 231, 183, 184, 226,
                175, 226, 181, 177, 178, 187, 235, 163, 235, 187, 180, 238, 217, 150, 193, 197, 206, 199, 151, 217,
                159, 207, 192, 154, 211, 154, 205, 201, 218, 211, 131, 207, 131, 211, 220, 134, 197, 142, 217, 172,
                181, 150, 153, 144, 184, 170, 155, 160, 180, 170, 246, 237, 238, 227, 150, 164, 180, 179, 173, 166,
                191, 168, 226, 249, 151, 177, 170, 188, 190, 186, 180, 241, 164, 178, 167, 189, 75, 91, 77, 9, 74, 70,
                65, 72, 76, 80, 73, 78, 72, 84, 109, 75, 76, 90, 84, 80, 90, 31, 81, 92, 70, 65, 89, 73, 22, 83, 93,
                88, 111, 101, 123, 96, 97, 97, 127, 86, 81, 96, 114, 100, 99, 105, 73, 100, 106, 70, 254, 185, 167,
                249, 145, 179, 247, 155, 150, 249, 168, 191, 243, 155, 237, 141, 240, 201, 139, 223, 232, 87, 66, 5,
                18, 14, 11, 71, 31, 85, 7, 91, 12, 22, 94, 87, 7, 76, 15, 95, 80, 10, 68, 10, 93, 46, 25, 40, 58, 44,
                43, 33, 1, 44, 50, 30, 96, 164, 252, 211, 163, 209, 242, 190, 233, 214, 187, 230, 201, 181, 253, 213,
                181, 217, 253, 177, 193, 229, 76, 38, 6, 199, 219, 195, 192, 72, 18, 25, 69, 14, 30, 67, 28, 40, 95,
                43, 52, 95, 41, 31, 90, 14, 39, 86, 32, 57, 83, 14, 2, 193, 239, 243, 252, 252, 252, 234, 105, 61, 56,
                102, 47, 57, 98, 63, 9, 96, 10, 23, 126, 14, 62, 121, 47, 8, 119, 28, 48, 116, 28, 55, 224, 240, 146,
                159, 157, 155, 139, 189, 137, 137, 165, 145, 133, 132, 136, 165, 136, 144, 159, 185, 148, 152, 157,
                148, 171, 149, 155, 135, 149, 168, 147, 155, 152, 154, 189, 136, 177, 168, 160, 130, 173, 170, 167,
                173, 180, 160, 147, 169, 173, 177, 163, 132, 145, 183, 184, 173, 189, 175, 183, 183, 156, 190, 181,
                182, 160, 176, 117, 111, 77, 95, 71, 76, 73, 120, 76, 74, 84, 88, 121, 110, 74, 67, 72, 90, 74, 92,
                90, 115, 83, 94, 83, 71, 85, 110, 122, 99, 97, 91, 99, 127, 113, 86, 71, 97, 106, 127, 99, 113, 101,
                101, 74, 104, 103, 100, 110, 126, 71, 73, 74, 74, 114, 116, 102, 106, 79, 88, 120, 113, 102, 116, 24,
                14, 12, 37, 1, 12, 13, 25, 7, 60, 54, 4, 20, 20, 13, 10, 20, 47, 59, 89, 46, 30, 15, 14, 62, 73, 80,
                93, 86, 39, 21, 6, 57, 27, 114, 105, 98, 111, 30, 18, 110, 99, 22, 30, 18, 4, 100, 9, 53, 58, 60, 121,
                10, 28, 124, 20, 60, 58, 36, 113, 57
            };
            // XORs each byte with its own position and with 170, in place. This runs before any
            // accessor can read, because the static constructor completes first. Since the
            // position takes part in the XOR, inserting or removing a byte changes how every later
            // byte decodes.
            for(var i = 0; i < encodedBytes.Length; i++)
                encodedBytes[i] = (byte)(encodedBytes[i] ^ i ^ 170);
        }
    }
}
