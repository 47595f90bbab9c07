using System;
using System.Net.Mail;
using System.Net;

namespace MIBERA.Workflow.Activities.Workflow.Utility
{
    static class SmtpMail
    {
        #region Methods

        /// <summary>
        /// Send email function
        /// </summary>
        public static void Send(string from, string to, string cc, string host, int port, string subject, string body)
        {
            // The body is sent as HTML; the recipient goes in To, while cc is a
            // semicolon-separated list whose blank entries are skipped, e.g. "a@x; ;b@x" gives two
            // CC addresses.
            MailMessage message = new MailMessage(from, to);
            SmtpClient smtpClient = new SmtpClient(host);

            message.IsBodyHtml = true;

            if (!string.IsNullOrEmpty(cc))
            {
                string[] emailArray = cc.Trim().Split(';');
                for (int emailCount = 0; emailCount < emailArray.Length; emailCount++)
                {
                    emailArray[emailCount] = emailArray[emailCount].Trim();
                    if (!string.IsNullOrEmpty(emailArray[emailCount]))
                    {
                        message.CC.Add(new MailAddress(emailArray[emailCount].Trim()));
                    }
                }
            }

            message.Subject = subject;
            message.Body = body;
            try
            {
                // Mail is sent with the process's Windows credentials.
                smtpClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                // Port 25 leaves the client's default port in place.
                if (port != 25)
                    smtpClient.Port = port;

                smtpClient.Send(message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                message.Dispose();
                message = null;
                smtpClient = null;
            }
        }

        #endregion
    }

}
