// Stand-in for the SMS gateway that tells customers of their payments: each message is written, phone and text, as a file
// in the pickup folder of the Nyx.Sms setting (as the mail goes to its pickup folder).
using System;
using System.IO;
using Telnotra.Configuration;

namespace Nyx.Stubs
{
    public static class Sms
    {
        public static bool Enviar(string telefono, string texto)
        {
            if (string.IsNullOrWhiteSpace(telefono)) return false;
            File.WriteAllText(Path.Combine(ConfigHelper.GetFolder("Nyx.Sms", "App_Data/Sms"), Guid.NewGuid().ToString("N") + ".sms"), telefono.Trim() + "\n" + texto + "\n");
            return true;
        }
    }
}
