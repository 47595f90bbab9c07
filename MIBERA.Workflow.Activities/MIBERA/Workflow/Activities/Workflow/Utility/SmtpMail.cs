/*
 * Sends one HTML email through an SMTP host using the process's network credentials. The message
 * and client are disposed whether or not sending succeeds.
 */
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
            // The body is sent as HTML; to and cc are semicolon-separated lists whose blank entries
            // are skipped, e.g. "a@x; ;b@x" gives two addresses.
            MailMessage message = new MailMessage();
            // Only the host is given here; the port is changed below only when it is not 25, which
            // leaves the client's default otherwise.
            SmtpClient smtpClient = new SmtpClient(host);

            // A malformed from, to or cc address makes the MailAddress constructor throw before
            // anything is sent.
            message.From = new MailAddress(from);
            message.IsBodyHtml = true;

            // The to list must not be null, as Split is called on it directly; a null or empty cc
            // is simply skipped below.
            foreach (string sTo in to.Split(';'))
            {
                if (!string.IsNullOrEmpty(sTo.Trim()))
                {
                    message.To.Add(new MailAddress(sTo.Trim()));
                }
            }

            if (!string.IsNullOrEmpty(cc))
            {
                string[] emailArray = cc.Trim().Split(';');
                for (int emailIndex = 0; emailIndex < emailArray.Length; emailIndex++)
                {
                    emailArray[emailIndex] = emailArray[emailIndex].Trim();
                    if (!string.IsNullOrEmpty(emailArray[emailIndex]))
                    {
                        message.CC.Add(new MailAddress(emailArray[emailIndex].Trim()));
                    }
                }
            }

            message.Subject = subject;
            message.Body = body;
            try
            {
                // Authenticates as the identity the process runs under rather than with a stored
                // user name and password.
                smtpClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                if (port != 25)
                    smtpClient.Port = port;

                smtpClient.Send(message);
            }
            catch (Exception ex)
            {
                // Send failures reach the caller after the finally block has released the message
                // and client.
                throw ex;
            }
            finally
            {
                message.Dispose();
                message = null;
                smtpClient.Dispose();
                smtpClient = null;
            }
        }

        #endregion
    }

}
