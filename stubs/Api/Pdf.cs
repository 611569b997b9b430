// API server stand-in, a stand-in for the real server, which cannot be had here: the report and
// prescription PDFs, a minimal one-page PDF written by hand with the text in Helvetica.
using System.Text;

namespace GalraVoApi;

public static class Pdf
{
    /// <summary>One A4 page; text with line breaks becomes several lines, long lines wrap, what
    /// does not fit the page is left out.</summary>
    public static byte[] FromText(IEnumerable<string> text)
    {
        var lines = text.SelectMany(t => (t ?? "").Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
            .SelectMany(Wrap).Take(54);
        var content = new StringBuilder("BT /F1 11 Tf 14 TL 50 800 Td\n");
        foreach (string line in lines)
            content.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
        content.Append("ET");
        string[] objects =
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
        };
        // Every character is one Latin-1 byte, so string lengths are byte offsets.
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (int offset in offsets)
            pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }

    static IEnumerable<string> Wrap(string line)
    {
        line = new string(line.Select(c => c > 255 ? '?' : c < 32 ? ' ' : c).ToArray());
        do
        {
            yield return line.Length > 90 ? line[..90] : line;
            line = line.Length > 90 ? line[90..] : "";
        } while (line.Length > 0);
    }
}
