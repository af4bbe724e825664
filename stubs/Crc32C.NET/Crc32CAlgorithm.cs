// Stand-in for Crc32C.NET (not served on NuGet): CRC-32C (Castagnoli, reflected polynomial
// 0x82F63B78), computed with a lookup table.
namespace Crc32C
{
    public static class Crc32CAlgorithm
    {
        private static readonly uint[] Table = BuildTable();

        private static uint[] BuildTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                var c = i;
                for (var k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? (c >> 1) ^ 0x82F63B78u : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }

        /// <summary>The CRC-32C of the given bytes.</summary>
        public static uint Compute(byte[] input) => Append(0, input, 0, input.Length);

        public static uint Compute(byte[] input, int offset, int length) => Append(0, input, offset, length);

        /// <summary>Continues <paramref name="initial"/>, the CRC-32C of earlier bytes, over these bytes.</summary>
        public static uint Append(uint initial, byte[] input, int offset, int length)
        {
            var crc = ~initial;
            for (var i = offset; i < offset + length; i++)
            {
                crc = Table[(crc ^ input[i]) & 0xFF] ^ (crc >> 8);
            }
            return ~crc;
        }
    }
}
