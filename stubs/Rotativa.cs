// STAND-IN for Rotativa (MVC view to PDF), which the package registry here does not serve. Only what
// generatePdf.cs calls: the view is rendered to HTML through MVC, and Debian's wkhtmltopdf turns it into PDF.
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web.Mvc;

namespace Rotativa.MVC
{
    public class PartialViewAsPdf
    {
        private readonly string viewName;

        public PartialViewAsPdf(string viewName) { this.viewName = viewName; }

        public byte[] BuildPdf(ControllerContext context)
        {
            var view = ViewEngines.Engines.FindPartialView(context, viewName).View;
            if (view == null) throw new FileNotFoundException("View not found", viewName);
            string html;
            using (var writer = new StringWriter())
            {
                view.Render(new ViewContext(context, view, context.Controller.ViewData, context.Controller.TempData, writer), writer);
                html = writer.ToString();
            }
            // Rotativa's page size, margin and orientation settings have no counterpart here:
            // wkhtmltopdf gets only quiet mode and UTF-8 input, reads the HTML on stdin and writes
            // the PDF to stdout.
            var start = new ProcessStartInfo("wkhtmltopdf", "-q --encoding utf-8 - -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["XDG_RUNTIME_DIR"] = Path.GetTempPath();
            using (var process = Process.Start(start))
            using (var pdf = new MemoryStream())
            {
                var output = process.StandardOutput.BaseStream.CopyToAsync(pdf);
                var errors = process.StandardError.ReadToEndAsync();
                var input = Encoding.UTF8.GetBytes(html);
                process.StandardInput.BaseStream.Write(input, 0, input.Length);
                process.StandardInput.Close();
                output.Wait();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new IOException("wkhtmltopdf: " + errors.Result);
                return pdf.ToArray();
            }
        }
    }
}
