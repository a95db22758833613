// Stand-in server (not the real services): reads the pixel size from the header of an uploaded
// PNG, GIF, BMP or JPEG, the formats the data sources accept; 0 x 0 for anything else.
using System;

namespace StandInServer
{
    public static class ImageSize
    {
        public static void Read(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
            {
                width = BigEndian(b, 16, 4);
                height = BigEndian(b, 20, 4);
            }
            else if (b.Length > 10 && b[0] == 'G' && b[1] == 'I')
            {
                width = b[6] | b[7] << 8;
                height = b[8] | b[9] << 8;
            }
            else if (b.Length > 26 && b[0] == 'B' && b[1] == 'M')
            {
                width = BitConverter.ToInt32(b, 18);
                height = Math.Abs(BitConverter.ToInt32(b, 22));
            }
            else if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                // Walk the segments to the first start-of-frame marker.
                for (int i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + BigEndian(b, i + 2, 2))
                {
                    if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xCF && b[i + 1] != 0xC4 && b[i + 1] != 0xC8 && b[i + 1] != 0xCC)
                    {
                        height = BigEndian(b, i + 5, 2);
                        width = BigEndian(b, i + 7, 2);
                        return;
                    }
                }
            }
        }

        private static int BigEndian(byte[] b, int offset, int length)
        {
            int value = 0;
            for (int i = 0; i < length; i++)
                value = value << 8 | b[offset + i];
            return value;
        }
    }
}
