/*
 * Renders a list of answered questions into a PDF result sheet in the user's Downloads folder,
 * then shows a toast and opens the system share sheet for that file. SaveResultsAsync does all the
 * work in order: it reads the candidate name from UserService, computes totals and the score,
 * writes a header, a two-column summary table built with AddTableRow and a per-question review,
 * closes the document, and only then notifies and shares. Any failure while building the file ends
 * in a single error alert. The toast, share and alert helpers each swallow their own exceptions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using iText.Kernel.Font;
using iText.IO.Font.Constants;
using iText.Kernel.Colors;
using ClientCBTMobile.Models;
using Color = iText.Kernel.Colors.Color;
using Cell = iText.Layout.Element.Cell;

namespace ClientCBTMobile.Services
{
    public static class PdfService
    {
        // Simpan hasil ujian ke PDF
        public static async Task SaveResultsAsync(List<QuestionResult> results, int timeSpentSeconds, string examName, string subjectName, string setName)
        {
            // Everything, including the empty-input check, sits inside this try, so no exception
            // reaches the caller. An empty list, for example, ends as the alert "Failed to save
            // PDF: No results to export." and no file is written or shared.
            try
            {
                if (results == null || results.Count == 0)
                {
                    throw new ArgumentException("No results to export.");
                }

                // Ambil nama user
                string userName = await UserService.GetFullNameAsync();

                // Hitung statistik
                int totalQuestions = results.Count;
                int correctCount = results.Count(r => r.IsCorrect);
                int wrongCount = totalQuestions - correctCount;
                // Percent correct rounded to two decimals: with 7 of 9 correct, 7 / 9 * 100 =
                // 77.777... becomes 77.78. The cast to double keeps the division from truncating
                // to 0, and totalQuestions cannot be 0 here because empty lists were rejected
                // above.
                double score = Math.Round((double)correctCount / totalQuestions * 100, 2);

                // Format waktu
                TimeSpan timeSpan = TimeSpan.FromSeconds(timeSpentSeconds);
                // Whole minutes from TotalMinutes plus the leftover seconds, with no hour part:
                // 125 seconds gives "2m 5s" and 3725 seconds gives "62m 5s".
                string timeFormatted = $"{(int)timeSpan.TotalMinutes}m {timeSpan.Seconds}s";

                // Buat nama file dengan format: ExamName_Subject_SetName_Result.pdf
                string safeFileName = string.Join("_", $"{examName}_{subjectName}_{setName}_Result.pdf".Split(Path.GetInvalidFileNameChars()));
                // The file name is the three names joined by underscores, so exam "A", subject "B"
                // and set "C" give "A_B_C_Result.pdf" inside the Downloads folder from
                // GetDownloadsPath; a character no file name may hold, such as a path separator,
                // becomes an underscore too, so the file stays in that folder.
                string fullPath = GetDownloadsPath(safeFileName);

                // Pastikan folder Downloads ada
                string? dir = Path.GetDirectoryName(fullPath);
                // Creates the file's parent folder if it is missing, so that PdfWriter can open
                // the path.
                if (dir != null && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // Buat PDF menggunakan iText
                using (var writer = new PdfWriter(fullPath))
                using (var pdf = new PdfDocument(writer))
                {
                    // Document lays out the paragraphs and tables added below onto pages of pdf.
                    // Everything must be added before Close is called.
                    var document = new Document(pdf);

                    // Font regular dan bold
                    PdfFont regularFont = PdfFontFactory.CreateFont(StandardFonts.HELVETICA);
                    PdfFont boldFont = PdfFontFactory.CreateFont(StandardFonts.HELVETICA_BOLD);
                    PdfFont italicFont = PdfFontFactory.CreateFont(StandardFonts.HELVETICA_OBLIQUE);

                    // ============ HEADER ============
                    document.Add(new Paragraph("JalviVikCBT EXAM RESULT")
                        .SetFont(boldFont)
                        .SetFontSize(18)
                        .SetTextAlignment(iText.Layout.Properties.TextAlignment.CENTER)
                        .SetMarginBottom(20));

                    // ============ INFO CANDIDATE ============
                    document.Add(new Paragraph($"Candidate Name: {userName}")
                        .SetFont(regularFont));

                    document.Add(new Paragraph($"Exam: {examName}")
                        .SetFont(regularFont));

                    document.Add(new Paragraph($"Subject: {subjectName}")
                        .SetFont(regularFont));

                    document.Add(new Paragraph($"Set: {setName}")
                        .SetFont(regularFont));

                    // Local time of the export, with the month written out using the current
                    // culture's month names.
                    document.Add(new Paragraph($"Date: {DateTime.Now:dd MMMM yyyy HH:mm}")
                        .SetFont(regularFont));

                    document.Add(new Paragraph(" ").SetMarginBottom(15));

                    // ============ SUMMARY ============
                    document.Add(new Paragraph("Summary")
                        .SetFont(boldFont)
                        .SetFontSize(14)
                        .SetMarginBottom(10));

                    // Buat tabel sederhana untuk summary
                    var summaryTable = new Table(2)
                        .UseAllAvailableWidth();

                    // Each AddTableRow call adds a label cell and a value cell, so in this
                    // two-column table every call fills exactly one row. The score value is bold,
                    // and the correct and wrong counts are coloured green and red.
                    AddTableRow(summaryTable, "Total Questions:", totalQuestions.ToString(), boldFont, regularFont);
                    AddTableRow(summaryTable, "Correct:", correctCount.ToString(), boldFont, regularFont, ColorConstants.GREEN);
                    AddTableRow(summaryTable, "Wrong:", wrongCount.ToString(), boldFont, regularFont, ColorConstants.RED);
                    AddTableRow(summaryTable, "Score:", $"{score}%", boldFont, boldFont);
                    AddTableRow(summaryTable, "Time Spent:", timeFormatted, boldFont, regularFont);

                    document.Add(summaryTable);
                    document.Add(new Paragraph(" ").SetMarginBottom(20));

                    // ============ DETAIL SOAL ============
                    document.Add(new Paragraph("Questions Review")
                        .SetFont(boldFont)
                        .SetFontSize(14)
                        .SetMarginBottom(15));

                    // One block per result, numbered from 1 in list order, with a blank spacer
                    // before every block except the first.
                    for (int i = 0; i < results.Count; i++)
                    {
                        var r = results[i];

                        // Pemisah antar soal (kecuali soal pertama)
                        if (i > 0)
                        {
                            document.Add(new Paragraph(" ").SetMarginBottom(10));
                        }

                        // Teks soal
                        document.Add(new Paragraph($"{i + 1}. {r.QuestionText}")
                            .SetFont(boldFont)
                            .SetMarginBottom(5));

                        // Jawaban user
                        Color answerColor = r.IsCorrect ? ColorConstants.GREEN : ColorConstants.RED;
                        // The user's answer is green when IsCorrect is true and red otherwise,
                        // while the correct answer below it is always blue.
                        document.Add(new Paragraph($"Your Answer: {r.SelectedAnswer}")
                            .SetFont(regularFont)
                            .SetFontColor(answerColor)
                            .SetMarginBottom(2));

                        // Jawaban benar
                        document.Add(new Paragraph($"Correct Answer: {r.CorrectAnswer}")
                            .SetFont(regularFont)
                            .SetFontColor(ColorConstants.BLUE)
                            .SetMarginBottom(5));

                        // Penjelasan (jika ada)
                        if (!string.IsNullOrWhiteSpace(r.Explanation))
                        {
                            document.Add(new Paragraph($"Explanation: {r.Explanation}")
                                .SetFont(italicFont)
                                .SetFontColor(ColorConstants.GRAY)
                                .SetMarginBottom(10));
                        }
                    }

                    // Closing finishes writing the file before the using blocks dispose the
                    // writer, so the toast and the share below only ever see a complete PDF.
                    document.Close();
                }

                // Notifikasi sukses
                await ShowSuccessNotification(safeFileName);

                // Buka share dialog
                await SharePdfFile(fullPath, safeFileName);
            }
            catch (Exception ex)
            {
                // Reports the failure through the error dialog instead of rethrowing it.
                await ShowErrorAlert($"Failed to save PDF: {ex.Message}");
            }
        }

        // Helper untuk menambah baris di tabel
        private static void AddTableRow(Table table, string label, string value, PdfFont labelFont, PdfFont valueFont, Color? valueColor = null)
        {
            // Adds exactly two cells, label then value. The value gets valueColor only when one is
            // passed and otherwise keeps the default font colour.
            table.AddCell(new Cell().Add(new Paragraph(label).SetFont(labelFont)));

            var valueParagraph = new Paragraph(value).SetFont(valueFont);
            if (valueColor != null)
            {
                valueParagraph.SetFontColor(valueColor);
            }

            table.AddCell(new Cell().Add(valueParagraph));
        }

        // Notifikasi sukses
        private static async Task ShowSuccessNotification(string fileName)
        {
            try
            {
                // Short toast naming the saved file. Any failure here is ignored, so it cannot
                // stop the share step that follows.
                await Toast.Make(
                    $"✅ Result saved ({fileName})",
                    ToastDuration.Short,
                    14
                ).Show();
            }
            catch (Exception)
            {
            }
        }

        // Bagikan file PDF
        private static async Task SharePdfFile(string fullPath, string fileName)
        {
            try
            {
                // Shares only if the file exists. Share errors are swallowed, so a cancelled or
                // failed share never shows up as an error.
                if (File.Exists(fullPath))
                {
                    await Microsoft.Maui.ApplicationModel.DataTransfer.Share.Default.RequestAsync(new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFileRequest
                    {
                        Title = "Share Result PDF",
                        File = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFile(fullPath)
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        // Alert error
        private static async Task ShowErrorAlert(string message)
        {
            try
            {
                // Shows nothing when there is no MainPage. Otherwise the alert is dispatched
                // through the page's Dispatcher, so it runs on the UI thread even when the caller
                // is on another thread.
                if (Microsoft.Maui.Controls.Application.Current?.MainPage != null)
                {
                    await Microsoft.Maui.Controls.Application.Current.MainPage.Dispatcher.DispatchAsync(async () =>
                    {
                        await Microsoft.Maui.Controls.Application.Current!.MainPage!.DisplayAlert("Error", message, "OK");
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        // Path Downloads
        private static string GetDownloadsPath(string fileName)
        {
            // Builds the Downloads folder under the user profile and creates it if needed.
            // CreateDirectory does nothing when the folder already exists.
            string downloadsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            Directory.CreateDirectory(downloadsFolder);
            return Path.Combine(downloadsFolder, fileName);
        }
    }
}
