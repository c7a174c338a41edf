/*
 * Gathers diagnostic text about the player and device and delivers it in one of three ways:
 * posting a log file to a log service, mailing a zipped log through SMTP, or opening the device
 * mail client with a prefilled mailto link. All routes append the same details block from
 * AddInfoToBodyText and a thank-you footer with the device name and the local and UTC times. The
 * public fields hold the prefixes, subject templates, recipient and SMTP settings, and the methods
 * read them at call time. LoginToSmtpServer builds a fresh client before every SMTP send.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using Game.Diagnostics;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using Debug = UnityEngine.Debug;

namespace Game.Core
{
    public class SendEmailService : Service
    {
        private SmtpClient _smtpServer;
        private const string LogServiceUrl = "http://logs.example/bm/10/log/";
        
        public string PrefixBug = "[bug]";
        public string PrefixBan = "[ban]";
        public string PrefixOther = "[other]";

        /// <summary>
        /// Shaped for SendEmailWithInfo, which fills {0} with the player name and {1} with the
        /// device name.
        /// </summary>
        public string TitleBug = "Bug by {0} from {1}";
        public string TitleBan = "Account blocked {0} from {1}";

        public const string SenderEMail = "game_logs@mail.example";
        public const string SenderEMailPassword = "<smtp-password>";
        public string RecieverEMail = "game_support@mail.example";

        public string BodyGreetings = "Dear developers,";
        /// <summary>
        /// When false, SendDebugEmailWithInfo sends the message with no attachment even if a
        /// filename is given.
        /// </summary>
        public bool UseZipAttach = true;

        public string SmtpServerAddress = "smtp.gmail.com";
        public int SmtpPort = 587;
        public bool UseSsl = true;

        public override void Begin()
        {
        }

        public override void End()
        {
        }

        public void SendDebugLogToServer(string subjectText, string bodyText, string prefix, string filename = null)
        {
            // Runs as a coroutine so the upload can wait on the web request across frames instead
            // of blocking the caller.
            ApplicationContext.CoroutineRunner.Start(SendToWWWAndExit(subjectText, bodyText, prefix, filename));
        }
        
        private IEnumerator SendToWWWAndExit(string subjectText, string bodyText, string prefix, string logPath)
        {
            // Nothing is sent without an existing log file; a null or empty path ends the
            // coroutine at once.
            if (string.IsNullOrEmpty(logPath) || !File.Exists(logPath)) 
                yield break;

            string output;
            using (var sr = new StreamReader(logPath, Encoding.UTF8))
            {
                output = sr.ReadToEnd();
            }
            
            // Builds a form-urlencoded body by hand. The free-text fields are escaped, while the
            // profile id and client time are appended without escaping.
            var requestData = string.Empty;
            requestData += "buildid=" + WWW.EscapeURL(NativeUtils.GetBuildId()) + "&";
            requestData += "profileid=" + Player.id + "&";
            requestData += "clienttime=" + ServerTimeUtils.currentServerTime + "&";
            requestData += "profilename=" + WWW.EscapeURL(Player.name) + "&";
            requestData += "log=" + WWW.EscapeURL(output);

            var postData = Encoding.UTF8.GetBytes(requestData);
            var www = new WWW(LogServiceUrl, postData);
            yield return www;
            
            // Only a finished request with no error text counts as success.
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                var endMessage =
                    "\nThank you.\n" +
                    " Sent by: " + SystemInfo.deviceName + " at " + DateTime.Now +
                    " ( " + DateTime.UtcNow + " )";

                var accessLog = "Access log through: " + www.text;
                var fullBodyText = BodyGreetings + "\n" + accessLog + "\n"
                                   + AddInfoToBodyText(bodyText) + "\n" + endMessage;
            }
        }

        public void SendDebugEmailWithInfo(string subjectText, string bodyText, string prefix, string filename = null)
        {
            var endMessage =
                "\nThank you.\n" +
                " Sent by: " + SystemInfo.deviceName + " at " + DateTime.Now +
                " ( " + DateTime.UtcNow + " )";
            // The build id follows the subject text with no separator, so prefix "[bug]" and
            // subject "Crash" give "[bug] CrashBuildId = " followed by the build id.
            var fullSubject = prefix + " " + subjectText + "BuildId = " + NativeUtils.GetBuildId();
            var fullBodyText = BodyGreetings + "\n" + AddInfoToBodyText(bodyText) + "\n" + endMessage;

            var message = new MailMessage();
            message.From = new MailAddress(SenderEMail);
            message.To.Add(RecieverEMail);
            message.Subject = fullSubject;
            message.Body = fullBodyText;
            message.BodyEncoding = Encoding.UTF8;

            // An attachment is added only when a filename is given and zipping is enabled. The
            // archive is written next to the log with ".txt" swapped for ".zip", so "log.txt"
            // becomes "log.zip".
            if (filename != null && UseZipAttach)
            {
                var zipFilePath = filename.Replace(".txt", ".zip");

                using (var sw = new ZipOutputStream(new FileStream(zipFilePath, FileMode.Create, FileAccess.Write)))
                {
                    sw.SetLevel(9);

                    var buffer = new byte[4096];

                    var entry = new ZipEntry(Path.GetFileName(filename));
                    entry.DateTime = DateTime.Now;

                    sw.PutNextEntry(entry);
                    using (var fs = File.OpenRead(filename))
                    {
                        int sourceBytes;
                        // Copies the log in 4096-byte chunks. The final pass reads zero bytes and
                        // writes nothing, and then the loop ends.
                        do
                        {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            sw.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                    }
                    // Finish writes the zip directory before the stream is closed, so the archive
                    // is complete before it is attached below.
                    sw.Finish();
                    sw.Close();
                }

                message.Attachments.Add(CreateFileAttachment(zipFilePath));
            }

            // The SMTP client is rebuilt for each send. The finally block disposes the message,
            // and with it the attachment's file handle, whether or not Send throws.
            try
            {
                LoginToSmtpServer();
                _smtpServer.Send(message);
            }
            finally
            {
                message.Dispose();
            }
        }

        /// <summary>
        /// Wraps a file as a generic binary attachment and copies its file-system timestamps, bare
        /// name and byte length into the Content-Disposition header.
        /// </summary>
        private Attachment CreateFileAttachment(string fileName)
        {
            var attachment = new Attachment(fileName, "application/octet-stream");
            var disposition = attachment.ContentDisposition;
            disposition.CreationDate = File.GetCreationTime(fileName);
            disposition.ModificationDate = File.GetLastWriteTime(fileName);
            disposition.ReadDate = File.GetLastAccessTime(fileName);
            disposition.FileName = Path.GetFileName(fileName);
            disposition.Size = new FileInfo(fileName).Length;
            disposition.DispositionType = DispositionTypeNames.Attachment;
            return attachment;
        }

        private void LoginToSmtpServer()
        {
            // Port, credentials and optional SSL come from the public fields at call time, so any
            // change to them applies to the next send.
            _smtpServer = new SmtpClient(SmtpServerAddress);
            _smtpServer.Port = SmtpPort;
            _smtpServer.Credentials = new NetworkCredential(SenderEMail, SenderEMailPassword);

            if (UseSsl)
            {
                _smtpServer.EnableSsl = true;
            }
        }

        public void SendEmailWithInfo(string subjectText, string bodyText, string prefix)
        {
            // subjectText is a format string, so TitleBug becomes "Bug by <player> from <device>".
            Send(string.Format(subjectText, Player.name, SystemInfo.deviceName), bodyText, prefix);
        }

        /// <summary>
        /// Hands delivery to the platform mail client through a mailto URL; the app itself sends
        /// nothing.
        /// </summary>
        private void Send(string subjectText, string bodyText, string prefix)
        {
            var endMessage =
                "\nThank you.\n" +
                " Sent by: " + SystemInfo.deviceName + " at " + DateTime.Now +
                " ( " + DateTime.UtcNow + " )";

            var fullSubject = prefix + " " + subjectText;
            var fullBodyText = BodyGreetings + "\n" + AddInfoToBodyText(bodyText) + "\n" + endMessage;
            var sendEmailUrl = "mailto:" + RecieverEMail + "?subject="
                               + EscapeUrl(fullSubject) + "&body=" + EscapeUrl(fullBodyText);

            Application.OpenURL(sendEmailUrl);
        }

        private static string EscapeUrl(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        private static string AddInfoToBodyText(string bodyText)
        {
            // Appends an identifying block below the caller's text: the player name, the last
            // battle id (only when MatchLogger has one), the server id, the analytics instance id,
            // the device model, the OS and the system language.
            var infoMessage = bodyText +
                              "\n\n\n_________________________________________________________" +
                              "\nnickname:     " + Player.name + "\n" +
                              (Game.Logger.MatchLogger.lastBattleId == null
                                  ? string.Empty
                                  : "lastBattleId:     " + Game.Logger.MatchLogger.lastBattleId + "\n") +
                              "serverId:     " + Player.id +
                              "\npixApiUserId: " + Appmetr.Unity.AppMetr.GetInstanceIdentifier() +
                              "\ndeviceModel:  " + SystemInfo.deviceModel +
                              "\nsystem:       " + SystemInfo.operatingSystem +
                              "\nlanguage:      " + Application.systemLanguage +
                              "\n_________________________________________________________\n";
            return infoMessage;
        }
    }
}
