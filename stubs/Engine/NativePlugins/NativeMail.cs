// Stand-in for the phone's mail composer: a mail is kept in the outbox, not sent.
using System.Collections.Generic;

namespace NativePlugins
{
    public static class NativeMail
    {
        /// <summary>A mail handed to the composer.</summary>
        public class Mail
        {
            public string To;
            public string Subject;
            public string Body;
            public string AttachmentPath;
        }

        /// <summary>The mails handed over so far, oldest first.</summary>
        public static readonly List<Mail> Outbox = new List<Mail>();

        public static void Send(string to, string subject, string body, string attachmentPath)
        {
            Outbox.Add(new Mail { To = to, Subject = subject, Body = body, AttachmentPath = attachmentPath });
        }
    }
}
