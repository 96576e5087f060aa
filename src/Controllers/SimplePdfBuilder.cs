/*
 * Renders a job card or an invoice for one job card as PDF bytes by writing page-description
 * operators directly. Each builder moves a vertical cursor y down a 595 by 842 point page, whose
 * origin is the bottom-left corner, and subtracts each block's height as it draws. The invoice's
 * line item table breaks onto new pages as needed. The canvas collects each page's operators and,
 * in ToPdf, wraps them in catalog, page, font and stream objects with a byte-offset
 * cross-reference table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using Vech_API.Data;
using Vech_API.Models;
using Vech_API.Repositories;
using Vech_API.Services;

namespace Vech_API.Controllers
{
    internal enum PdfDocumentType
    {
        JobCard = 0,
        Invoice = 1
    }

    internal static class SimplePdfBuilder
    {
        private const double PageWidth = 595;
        private const double PageHeight = 842;
        private const double Left = 55;
        private const double Right = 540;

        public static byte[] BuildJobCard(JobCard jobCard, ShopDetails shopDetails, DateTime? nextServiceDate)
        {
            PdfCanvas pdf = new PdfCanvas();
            double y = 795;

            DrawShopHeader(pdf, shopDetails, ref y);
            pdf.Center("JOB CARD VEHICLE DETAILS COPY", y, 16, true);
            y -= 34;

            // A section header box spans y-14 to y+6, so stepping down 28 puts the first row's
            // baseline 14 points below the box.
            pdf.SectionHeader(Left, y, 485, "Job Card Details");
            y -= 28;
            pdf.TwoColumnRow(Left, ref y, "Job Card No:", Safe(jobCard.JobCardNo), "Job Date:", FormatDateTime(jobCard.JobDateTime));
            pdf.TwoColumnRow(Left, ref y, "Delivery Time:", FormatDateTime(jobCard.DeliveryTime), "Service Type:", Safe(jobCard.ServiceTypeName));
            pdf.TwoColumnRow(Left, ref y, "Next Service:", FormatDate(nextServiceDate), "", "");
            y -= 14;

            pdf.SectionHeader(Left, y, 485, "Customer Details");
            y -= 28;
            pdf.TwoColumnRow(Left, ref y, "Customer Name:", Safe(jobCard.CustomerName), "Mobile Number:", Safe(jobCard.MobileNumber));
            pdf.SingleRow(Left, ref y, "Address:", Safe(jobCard.Address));
            y -= 14;

            pdf.SectionHeader(Left, y, 485, "Vehicle Details");
            y -= 28;
            pdf.TwoColumnRow(Left, ref y, "Model Name:", Safe(jobCard.ModelName), "Color:", Safe(jobCard.Color));
            pdf.TwoColumnRow(Left, ref y, "Reg No:", Safe(jobCard.RegNo), "Kms Covered:", jobCard.KmsCovered.HasValue ? jobCard.KmsCovered.Value.ToString() : "");
            pdf.TwoColumnRow(Left, ref y, "Frame No:", Safe(jobCard.FrameNo), "Engine No:", Safe(jobCard.EngineNo));
            y -= 14;

            pdf.SectionHeader(Left, y, 485, "Remarks / Notes");
            y -= 28;
            // Notes are drawn with a single text call and no wrapping, so any line breaks become
            // spaces and the whole note sits on one line.
            pdf.Text(Safe(jobCard.Notes), Left + 8, y, 11, false);
            y -= 44;

            pdf.Line(Left, y, Right, y);
            y -= 28;
            pdf.Text("Customer Signature", Left, y, 11, true);
            pdf.Text("Authorized Signature", 415, y, 11, true);

            return pdf.ToPdf();
        }

        public static byte[] BuildInvoice(JobCard jobCard, ShopDetails shopDetails, DateTime? nextServiceDate)
        {
            PdfCanvas pdf = new PdfCanvas();
            double y = 795;

            DrawShopHeader(pdf, shopDetails, ref y);
            pdf.Center("INVOICE", y, 15, true);
            y -= 32;

            pdf.Text("Job Card No: " + Safe(jobCard.JobCardNo), Left, y, 11, true);
            pdf.Text("Date: " + FormatDateTime(jobCard.JobDateTime), 225, y, 11, true);
            pdf.Text("Delivery: " + FormatDateTime(jobCard.DeliveryTime), 385, y, 11, true);
            y -= 24;
            pdf.Text("Next Service: " + FormatDate(nextServiceDate), Left, y, 11, true);
            y -= 24;

            pdf.SectionHeader(Left, y, 485, "Customer Details");
            y -= 26;
            pdf.TwoColumnRow(Left, ref y, "Name:", Safe(jobCard.CustomerName), "Mobile:", Safe(jobCard.MobileNumber));
            pdf.SingleRow(Left, ref y, "Address:", Safe(jobCard.Address));
            y -= 12;

            pdf.SectionHeader(Left, y, 485, "Vehicle Details");
            y -= 26;
            pdf.ThreeColumnRow(Left, ref y, "Model:", Safe(jobCard.ModelName), "Color:", Safe(jobCard.Color), "Reg No:", Safe(jobCard.RegNo));
            pdf.ThreeColumnRow(Left, ref y, "Frame No:", Safe(jobCard.FrameNo), "Engine No:", Safe(jobCard.EngineNo), "Kms:", jobCard.KmsCovered.HasValue ? jobCard.KmsCovered.Value.ToString() : "");
            pdf.SingleRow(Left, ref y, "Service Type:", Safe(jobCard.ServiceTypeName));
            y -= 12;

            pdf.SectionHeader(Left, y, 485, "Line Items");
            y -= 24;

            DrawInvoiceTableHeader(pdf, y);
            y -= 22;

            // A null item list prints an empty table; otherwise only items with RowStatus 1 are
            // printed, in their stored order.
            IEnumerable<JobCardLineItem> lineItems = jobCard.LineItems == null
                ? new List<JobCardLineItem>()
                : jobCard.LineItems.Where(x => x.RowStatus == 1).ToList();

            int rows = 0;
            foreach (JobCardLineItem item in lineItems)
            {
                // Below 145, the page's table is closed, a new page starts at 795 with a repeated
                // table header, and rows is reset so the next border spans only that page. On the
                // first page the header sits at 447 and rows start at 425, so 13 rows fit (the
                // last at 161) before the 14th breaks; later pages fit 29.
                if (y < 145)
                {
                    DrawInvoiceTableBottom(pdf, y, rows);
                    pdf.NewPage();
                    y = 795;
                    DrawInvoiceTableHeader(pdf, y);
                    y -= 22;
                    rows = 0;
                }

                pdf.Line(Left, y + 8, Right, y + 8);
                pdf.Text(Safe(item.Description), 61, y, 10, false);
                pdf.RightText(FormatDecimal(item.Quantity), 360, y, 10, false);
                pdf.RightText(FormatMoney(item.Rate), 450, y, 10, false);
                pdf.RightText(FormatMoney(item.Amount), 534, y, 10, false);
                y -= 22;
                rows++;
            }

            // With no items, rows is 0, so the closing rule lands at 433 and the borders reach
            // 455, inside the header box that runs from 439 to 461.
            DrawInvoiceTableBottom(pdf, y, rows);
            y -= 8;

            DrawAmountRow(pdf, ref y, "Total Amount", jobCard.TotalAmount);
            DrawAmountRow(pdf, ref y, "Paid Amount", jobCard.PaidAmount);
            DrawAmountRow(pdf, ref y, "Balance Amount", jobCard.BalanceAmount);
            y -= 20;

            if (!string.IsNullOrWhiteSpace(jobCard.Notes))
            {
                pdf.Text("Remarks: " + Safe(jobCard.Notes), Left, y, 10, false);
                y -= 18;
            }

            pdf.Line(Left, y, Right, y);
            y -= 28;
            pdf.Text("Customer Signature", Left, y, 11, true);
            pdf.Text("Authorized Signature", 415, y, 11, true);

            return pdf.ToPdf();
        }

        /// <summary>
        /// Uses 68 points of height in total: 18 + 16 + 14 + 20. The contact line puts " | "
        /// between the mobile and GST parts only when both exist, so with only a GST number it
        /// shows just that part.
        /// </summary>
        private static void DrawShopHeader(PdfCanvas pdf, ShopDetails shopDetails, ref double y)
        {
            pdf.Center(Safe(shopDetails.ShopName, "Vehicle Service"), y, 18, true);
            y -= 18;
            pdf.Center(Safe(shopDetails.Address), y, 10, false);
            y -= 16;
            string contact = string.IsNullOrWhiteSpace(shopDetails.MobileNumber) ? "" : "Mobile: " + shopDetails.MobileNumber;
            string gst = string.IsNullOrWhiteSpace(shopDetails.GSTNo) ? "" : "GST: " + shopDetails.GSTNo;
            pdf.Center((contact + (contact.Length > 0 && gst.Length > 0 ? " | " : "") + gst).Trim(), y, 10, false);
            y -= 14;
            pdf.Line(Left, y, Right, y);
            y -= 20;
        }

        /// <summary>
        /// Draws a 22-point box from y+14 down to y-8, with dividers at 320, 370 and 455. It does
        /// not move y, so callers subtract 22 themselves.
        /// </summary>
        private static void DrawInvoiceTableHeader(PdfCanvas pdf, double y)
        {
            pdf.Line(Left, y + 14, Right, y + 14);
            pdf.Line(Left, y - 8, Right, y - 8);
            pdf.Line(Left, y + 14, Left, y - 8);
            pdf.Line(320, y + 14, 320, y - 8);
            pdf.Line(370, y + 14, 370, y - 8);
            pdf.Line(455, y + 14, 455, y - 8);
            pdf.Line(Right, y + 14, Right, y - 8);
            pdf.CenterInRange("Description / Work Details", Left, 320, y, 10, true);
            pdf.CenterInRange("Qty", 320, 370, y, 10, true);
            pdf.CenterInRange("Rate", 370, 455, y, 10, true);
            pdf.CenterInRange("Amount", 455, Right, y, 10, true);
        }

        /// <summary>
        /// Closes the table under its last row and draws the column borders up through the header
        /// over the rows drawn on this page.
        /// </summary>
        private static void DrawInvoiceTableBottom(PdfCanvas pdf, double y, int rows)
        {
            pdf.Line(Left, y + 8, Right, y + 8);
            // The borders rise 22 points per row plus one more, up into the header. With the
            // header at 447 and two rows, y ends at 381, the rule lands at 389 and the borders
            // reach 455, overlapping the header's own dividers.
            pdf.Line(Left, y + 8, Left, y + 8 + 22 * (rows + 1));
            pdf.Line(320, y + 8, 320, y + 8 + 22 * (rows + 1));
            pdf.Line(370, y + 8, 370, y + 8 + 22 * (rows + 1));
            pdf.Line(455, y + 8, 455, y + 8 + 22 * (rows + 1));
            pdf.Line(Right, y + 8, Right, y + 8 + 22 * (rows + 1));
        }

        private static void DrawAmountRow(PdfCanvas pdf, ref double y, string label, decimal amount)
        {
            pdf.Text(label, 388, y, 11, true);
            pdf.RightText(FormatMoney(amount), 534, y, 11, true);
            pdf.Line(365, y - 6, Right, y - 6);
            y -= 22;
        }

        private static string FormatDateTime(DateTime value)
        {
            // DateTime.MinValue, the default for an unset date, prints as blank. Month names and
            // AM/PM follow the current thread culture, since no culture is passed.
            return value == DateTime.MinValue ? "" : value.ToString("dd-MMM-yyyy hh:mm tt");
        }

        private static string FormatDateTime(DateTime? value)
        {
            return value.HasValue ? value.Value.ToString("dd-MMM-yyyy hh:mm tt") : "";
        }

        private static string FormatDate(DateTime? value)
        {
            return value.HasValue ? value.Value.ToString("dd-MMM-yyyy") : "";
        }

        private static string FormatMoney(decimal value)
        {
            // Always gives two decimals and no thousands separator: 1250 becomes 1250.00. The
            // decimal mark follows the current culture.
            return value.ToString("0.00");
        }

        private static string FormatDecimal(decimal value)
        {
            // Drops trailing zeros up to two places: 2.50 gives 2.5 and 3 gives 3; a third decimal
            // is rounded away.
            return value.ToString("0.##");
        }

        private static string Safe(string value)
        {
            return Safe(value, string.Empty);
        }

        private static string Safe(string value, string fallback)
        {
            // Null, empty and whitespace-only values give the fallback; any other value is trimmed
            // of outer whitespace.
            return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
        }
    }

    /// <summary>
    /// Drawing calls append operators to the current page buffer, and NewPage files that buffer and
    /// starts another. ToPdf treats the buffer still in progress as the final page.
    /// </summary>
    internal class PdfCanvas
    {
        private const double PageWidth = 595;
        private const double PageHeight = 842;
        /// <summary>
        /// Windows-1252 matches the fonts' WinAnsiEncoding. Every offset and stream length is
        /// measured with this same encoding, so the numbers agree with the bytes finally written.
        /// </summary>
        private static readonly Encoding PdfEncoding = Encoding.GetEncoding(1252);
        private readonly List<StringBuilder> _pages = new List<StringBuilder>();
        private StringBuilder _content = new StringBuilder();

        public void Text(string text, double x, double y, int size, bool bold)
        {
            string font = bold ? "F2" : "F1";
            _content.Append("BT /").Append(font).Append(" ").Append(size).Append(" Tf ")
                .Append(Number(x)).Append(" ").Append(Number(y)).Append(" Td (")
                .Append(Escape(text)).Append(") Tj ET\n");
        }

        public void Center(string text, double y, int size, bool bold)
        {
            // Centring uses the estimated width, so placement is approximate: "INVOICE" at size 15
            // counts as 7 × 15 × 0.52 = 54.6 wide and starts at x 270.2.
            double width = ApproxWidth(text, size);
            Text(text, (PageWidth - width) / 2, y, size, bold);
        }

        public void CenterInRange(string text, double x1, double x2, double y, int size, bool bold)
        {
            double width = ApproxWidth(text, size);
            Text(text, x1 + ((x2 - x1 - width) / 2), y, size, bold);
        }

        public void RightText(string text, double right, double y, int size, bool bold)
        {
            // "1250.00" at size 10 is estimated at 36.4 wide, so against a right edge of 534 it
            // starts at 497.6.
            Text(text, right - ApproxWidth(text, size), y, size, bold);
        }

        public void NewPage()
        {
            // Call this only once a page is finished. Because ToPdf adds the buffer in progress as
            // the last page, a NewPage with nothing drawn after it yields a blank final page.
            _pages.Add(_content);
            _content = new StringBuilder();
        }

        public void Line(double x1, double y1, double x2, double y2)
        {
            _content.Append(Number(x1)).Append(" ").Append(Number(y1)).Append(" m ")
                .Append(Number(x2)).Append(" ").Append(Number(y2)).Append(" l S\n");
        }

        public void FillRect(double x, double y, double w, double h, double gray)
        {
            // Fills with the given gray level (0 black, 1 white), then resets the fill to black so
            // later text is not drawn gray.
            _content.Append(Number(gray)).Append(" g ")
                .Append(Number(x)).Append(" ").Append(Number(y)).Append(" ")
                .Append(Number(w)).Append(" ").Append(Number(h)).Append(" re f 0 g\n");
        }

        public void SectionHeader(double x, double y, double width, string title)
        {
            // The band is filled before the border and title are drawn, so they paint over the
            // gray.
            FillRect(x, y - 14, width, 20, 0.92);
            Line(x, y + 6, x + width, y + 6);
            Line(x, y - 14, x + width, y - 14);
            Line(x, y + 6, x, y - 14);
            Line(x + width, y + 6, x + width, y - 14);
            Text(title, x + 6, y - 8, 11, true);
        }

        public void TwoColumnRow(double left, ref double y, string label1, string value1, string label2, string value2)
        {
            Text(label1, left + 5, y, 10, true);
            Text(value1, left + 95, y, 10, false);
            if (!string.IsNullOrWhiteSpace(label2))
            {
                Text(label2, left + 250, y, 10, true);
                Text(value2, left + 345, y, 10, false);
            }
            y -= 20;
        }

        public void ThreeColumnRow(double left, ref double y, string label1, string value1, string label2, string value2, string label3, string value3)
        {
            Text(label1, left + 5, y, 10, true);
            Text(value1, left + 62, y, 10, false);
            Text(label2, left + 160, y, 10, true);
            Text(value2, left + 215, y, 10, false);
            Text(label3, left + 330, y, 10, true);
            Text(value3, left + 388, y, 10, false);
            y -= 20;
        }

        public void SingleRow(double left, ref double y, string label, string value)
        {
            Text(label, left + 5, y, 10, true);
            Text(value, left + 95, y, 10, false);
            y -= 20;
        }

        public byte[] ToPdf()
        {
            List<StringBuilder> pages = new List<StringBuilder>(_pages) { _content };
            string stream = pages[0].ToString();
            List<string> objects = new List<string>();
            objects.Add("1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n");
            // Object numbers are fixed: 1 is the catalog, 2 the page tree, 3 the first page, 4 and
            // 5 the fonts, and 6 the first content. Each later page i takes 5+2i, and its content
            // 6+2i. With three pages the kids are 3, 7 and 9; with one page the range is empty.
            objects.Add("2 0 obj << /Type /Pages /Kids [3 0 R" + string.Concat(Enumerable.Range(1, pages.Count - 1).Select(i => " " + (5 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >> endobj\n");
            objects.Add(PageObject(3, 6));
            objects.Add("4 0 obj << /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >> endobj\n");
            objects.Add("5 0 obj << /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >> endobj\n");
            objects.Add(StreamObject(6, stream));
            // Objects are appended in number order, which the cross-reference table relies on: the
            // n-th offset recorded is taken as object n's.
            for (int i = 1; i < pages.Count; i++)
            {
                objects.Add(PageObject(5 + 2 * i, 6 + 2 * i));
                objects.Add(StreamObject(6 + 2 * i, pages[i].ToString()));
            }

            StringBuilder pdf = new StringBuilder();
            pdf.Append("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            foreach (string obj in objects)
            {
                offsets.Add(PdfEncoding.GetByteCount(pdf.ToString()));
                pdf.Append(obj);
            }

            int xref = PdfEncoding.GetByteCount(pdf.ToString());
            // Entry 0 is the required free-list head. Each entry is exactly 20 bytes: a ten-digit
            // offset, a five-digit generation and a type letter, ending in a space and a newline.
            pdf.Append("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("0000000000")).Append(" 00000 n \n");
            }
            pdf.Append("trailer << /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n")
                .Append(xref).Append("\n%%EOF");
            return PdfEncoding.GetBytes(pdf.ToString());
        }

        private static string PageObject(int number, int contentNumber)
        {
            return number + " 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Number(PageWidth) + " " + Number(PageHeight) + "] /Resources << /Font << /F1 4 0 R /F2 5 0 R >> >> /Contents " + contentNumber + " 0 R >> endobj\n";
        }

        private static string StreamObject(int number, string stream)
        {
            // Length is the encoded byte count of the content alone; the newline after "stream"
            // and the one before "endstream" are not counted.
            return number + " 0 obj << /Length " + PdfEncoding.GetByteCount(stream) + " >> stream\n" + stream + "\nendstream endobj\n";
        }

        private static string Escape(string value)
        {
            // Backslashes are escaped first, so the ones added for parentheses are not doubled.
            // Line breaks become spaces because each text call shows a single line.
            return (value ?? string.Empty)
                .Replace("\\", "\\\\")
                .Replace("(", "\\(")
                .Replace(")", "\\)")
                .Replace("\r", " ")
                .Replace("\n", " ");
        }

        private static string Number(double value)
        {
            // Invariant culture keeps the decimal mark a period, as PDF syntax requires, with at
            // most two decimals: 0.92 stays 0.92.
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static double ApproxWidth(string text, int size)
        {
            // Each character counts as size × 0.52, whatever the glyph, so narrow and wide letters
            // are estimated alike.
            return (text ?? string.Empty).Length * size * 0.52;
        }
    }
}
