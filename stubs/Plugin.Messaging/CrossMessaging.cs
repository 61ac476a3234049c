// Device stand-in for Xam.Plugins.Messaging (no registry serves it): the phone dialer, SMS and
// e-mail that CobranzaApp calls. It records what a phone would dial or send, on the console and in
// the file named by the setting COBRAPP_MENSAJES (default: mensajes.log in the temp folder).
using System;
using System.IO;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }

    public class Messaging
    {
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
        public SmsMessenger SmsMessenger { get; } = new SmsMessenger();
        public EmailMessenger EmailMessenger { get; } = new EmailMessenger();

        /// <summary>The file where each call or message is recorded.</summary>
        public static string Registro =>
            Environment.GetEnvironmentVariable("COBRAPP_MENSAJES") ?? Path.Combine(Path.GetTempPath(), "mensajes.log");

        internal static void Registrar(string linea)
        {
            Console.WriteLine(linea);
            File.AppendAllText(Registro, linea.Replace("\n", "\\n") + Environment.NewLine);
        }
    }

    public class PhoneDialer
    {
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number) => Messaging.Registrar("LLAMADA " + number);
    }

    public class SmsMessenger
    {
        public bool CanSendSms => true;

        public void SendSms(string recipient, string message) => Messaging.Registrar("SMS " + recipient + ": " + message);
    }

    public class EmailMessenger
    {
        public bool CanSendEmail => true;

        public void SendEmail(string to, string subject, string message) => Messaging.Registrar("EMAIL " + to + " [" + subject + "]: " + message);
    }
}
