// Part of the stand-in for the insurer's server: small documents (one-page PDFs) and the links to them.
using System.Globalization;
using System.Text;

namespace ApiServer.Routes;

public static class Documents
{
    /// <summary>The address the caller used to reach this server, without a trailing '/': links in answers point back here.</summary>
    public static string BaseUrl(HttpRequest request) => request.Scheme + "://" + request.Host.Value;

    /// <summary>A file name made of the text: '/' and anything unsafe in a path become '-'.</summary>
    public static string SafeName(string text) =>
        new string((text ?? "").Select(c => char.IsAsciiLetterOrDigit(c) || c == '-' || c == '_' || c == '.' ? c : '-').ToArray());

    /// <summary>A one-page PDF with a bold title and one text line per entry (ASCII; others become '?').</summary>
    public static byte[] Pdf(string title, IEnumerable<string> lines)
    {
        var content = new StringBuilder();
        content.Append("BT /F2 16 Tf 50 790 Td (").Append(PdfText(title)).Append(") Tj ET\n");
        content.Append("BT /F1 11 Tf 50 760 Td 16 TL\n");
        foreach (var line in lines ?? Enumerable.Empty<string>())
            content.Append('(').Append(PdfText(line)).Append(") Tj T*\n");
        content.Append("ET\n");
        var stream = content.ToString();

        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R /F2 6 0 R >> >> >>",
            "<< /Length " + Encoding.ASCII.GetByteCount(stream) + " >>\nstream\n" + stream + "endstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold >>",
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
            pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
        }
        var xref = Encoding.ASCII.GetByteCount(pdf.ToString());
        pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
        foreach (var offset in offsets)
            pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
        pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n")
           .Append(xref).Append("\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    static string PdfText(string text)
    {
        var sb = new StringBuilder();
        foreach (var c in text ?? "")
        {
            if (c == '(' || c == ')' || c == '\\') sb.Append('\\').Append(c);
            else if (c >= ' ' && c <= '~') sb.Append(c);
            else sb.Append('?');
        }
        return sb.ToString();
    }

    /// <summary>HTTP 200 with a PDF shown in the browser (not forced to download).</summary>
    public static IResult PdfResult(string title, IEnumerable<string> lines) =>
        Results.Bytes(Pdf(title, lines), "application/pdf");
}
