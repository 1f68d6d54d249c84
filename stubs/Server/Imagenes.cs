// Stand-in for the app's image server: small PNGs made in code (a colour and a stripe taken from the image's key).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace StoreExecution.Server
{
    public static class Imagenes
    {
        /// <summary>A lado×lado RGB PNG whose colours follow from the key, so each image differs and stays the same.</summary>
        public static byte[] Png(string clave, int lado)
        {
            uint h = 2166136261;
            foreach (char ch in clave) h = (h ^ ch) * 16777619;
            byte r = (byte)(h >> 16), g = (byte)(h >> 8), b = (byte)h;

            var crudo = new MemoryStream();
            for (int y = 0; y < lado; y++)
            {
                crudo.WriteByte(0);
                bool franja = y > lado / 3 && y < 2 * lado / 3;
                for (int x = 0; x < lado; x++)
                {
                    crudo.WriteByte(franja ? (byte)255 : r);
                    crudo.WriteByte(franja ? (byte)255 : g);
                    crudo.WriteByte(franja ? (byte)255 : b);
                }
            }
            var comprimido = new MemoryStream();
            using (var z = new ZLibStream(comprimido, CompressionLevel.Optimal, leaveOpen: true))
                crudo.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Escribir(ihdr, 0, (uint)lado);
            Escribir(ihdr, 4, (uint)lado);
            ihdr[8] = 8;   // bit depth
            ihdr[9] = 2;   // truecolour
            Bloque(png, "IHDR", ihdr);
            Bloque(png, "IDAT", comprimido.ToArray());
            Bloque(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        /// <summary>The content type of uploaded image bytes.</summary>
        public static string Tipo(byte[] b) =>
            b.Length > 3 && b[0] == 0x89 && b[1] == 'P' ? "image/png"
            : b.Length > 2 && b[0] == 0xFF && b[1] == 0xD8 ? "image/jpeg"
            : "application/octet-stream";

        static void Bloque(Stream s, string tipo, byte[] datos)
        {
            var largo = new byte[4];
            Escribir(largo, 0, (uint)datos.Length);
            s.Write(largo);
            var cuerpo = new byte[4 + datos.Length];
            Encoding.ASCII.GetBytes(tipo).CopyTo(cuerpo, 0);
            datos.CopyTo(cuerpo, 4);
            s.Write(cuerpo);
            var crc = new byte[4];
            Escribir(crc, 0, Crc(cuerpo));
            s.Write(crc);
        }

        static void Escribir(byte[] b, int i, uint v)
        {
            b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
        }

        static uint Crc(byte[] datos)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte d in datos)
            {
                c ^= d;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return ~c;
        }
    }
}
