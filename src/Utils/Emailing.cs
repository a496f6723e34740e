/*
 * Sends a patient's finished analyses as text attachments of one message, using SmtpClient's
 * default configuration. A missing address, or a failure while building or sending the message,
 * shows a warning popup and is not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text;
using WinUI.Analyses;
using WinUI.Models.EntityData;

namespace WinUI.Utils
{
    public static class Emailing
    {
        /// <summary>
        /// Mails the reports of the finished analyses to the patient, through the SMTP server of
        /// App.config's mailSettings. Afterwards IsChosen is true on exactly the analyses that were
        /// sent, so callers can pick them out.
        /// </summary>
        public static void SendEmail(IEnumerable<AnalysisViewModel> analyses, PatientModel patient)
        {
            // Materialized once so that clearing IsChosen and the filtering work on the same
            // objects, even when the sequence is lazy.
            var all = analyses.ToList();
            var finished = all.Where(x => x.IsFinished).ToList();
            // Cleared before any early return, so with two of three analyses finished and no
            // address, all three end false.
            all.ForEach(x => x.IsChosen = false);
            if (!finished.Any())
                return;
            if (string.IsNullOrWhiteSpace(patient.Email))
            {
                PopupMessageManager.Warning($"У пациента {patient} не указан адрес электронной почты");
                return;
            }

            try
            {
                using (var message = new MailMessage())
                using (var client = new SmtpClient())
                {
                    // A malformed address throws FormatException here, and the catch below turns
                    // it into the warning.
                    message.To.Add(patient.Email);
                    message.Subject = "Результаты анализов";
                    message.SubjectEncoding = Encoding.UTF8;
                    message.Body = $"{patient}, результаты ваших анализов во вложении.";
                    message.BodyEncoding = Encoding.UTF8;
                    foreach (var analysis in finished)
                        message.Attachments.Add(Attachment.CreateAttachmentFromString(analysis.CreateReport(false),
                            analysis.Name + ".txt", Encoding.UTF8, "text/plain"));
                    client.Send(message);
                }
                // Reached only after Send returns, so any exception leaves every IsChosen false.
                finished.ForEach(x => x.IsChosen = true);
            }
            catch (Exception ex)
            {
                PopupMessageManager.Warning("Не удалось отправить письмо: " + ex.Message);
            }
        }
    }
}
