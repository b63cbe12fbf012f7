using System.Globalization;
using System.Text;

namespace LandaDexApi;

/// <summary>Builds a PIX "copia e cola" text (EMV BR Code with its CRC16) for a stand-in order.</summary>
public static class Pix
{
    public static string CopyPaste(string txid, decimal amount)
    {
        static string F(string id, string value) => id + value.Length.ToString("00") + value;

        var payload = F("00", "01")
            + F("26", F("00", "br.gov.bcb.pix") + F("01", "pix@talbevio.test"))
            + F("52", "0000") + F("53", "986")
            + F("54", amount.ToString("0.00", CultureInfo.InvariantCulture))
            + F("58", "BR") + F("59", "TALBEVIO") + F("60", "SAO PAULO")
            + F("62", F("05", txid))
            + "6304";
        return payload + Crc16(payload).ToString("X4");
    }

    private static ushort Crc16(string text)
    {
        ushort crc = 0xFFFF;
        foreach (var b in Encoding.ASCII.GetBytes(text))
        {
            crc ^= (ushort)(b << 8);
            for (var i = 0; i < 8; i++)
                crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
        }
        return crc;
    }
}
