// Stand-in for the Telnotra/Zeion mail: a text template of the site (folder Nyx.Plantillas) with its
// placeholders filled, sent through System.Net.Mail as Web.config says.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using Telnotra.Configuration;

namespace Telnotra.Mail
{
    public class MailParams : Dictionary<string, string> { }

    public class MailManager
    {
        public static readonly char[] _emailSeparator = { ';', ',' };

        public static MailItem Prepare(string template, string subject, string recipients, MailParams p)
        {
            var body = File.ReadAllText(Path.Combine(ConfigHelper.GetFolder("Nyx.Plantillas", "Templates"), template + ".txt"));
            foreach (var kv in p) body = body.Replace(kv.Key, kv.Value);
            return new MailItem(subject, body, recipients);
        }
    }

    public class MailItem
    {
        internal MailMessage Message;

        /// <summary>A message to the addresses of recipients (separated by ; or ,).</summary>
        internal MailItem(string subject, string body, string recipients)
        {
            Message = new MailMessage { Subject = subject, Body = body };
            foreach (var to in recipients.Split(MailManager._emailSeparator, StringSplitOptions.RemoveEmptyEntries))
                Message.To.Add(to.Trim());
        }

        public void AttachFile(Stream s, string fileName, string mimeType)
        {
            Message.Attachments.Add(new Attachment(s, fileName, mimeType));
        }

        public bool Send()
        {
            var smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            try
            {
                using (var client = new SmtpClient())
                {
                    Message.From = new MailAddress(smtp.From);
                    // Mono's SmtpClient does not read the pickup folder from the configuration.
                    if (smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        client.DeliveryMethod = smtp.DeliveryMethod;
                        client.PickupDirectoryLocation = ConfigHelper.RutaDelSitio(smtp.SpecifiedPickupDirectory.PickupDirectoryLocation);
                        Directory.CreateDirectory(client.PickupDirectoryLocation);
                    }
                    client.Send(Message);
                }
                return true;
            }
            catch (Exception ex)
            {
                Telnotra.Log.LogManager.Log(ex);
                return false;
            }
        }
    }
}

namespace Zeion.Mail
{
    public class MailManager : Telnotra.Mail.MailManager { }
}
