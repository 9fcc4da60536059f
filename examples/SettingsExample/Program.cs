using System;
using RenlaTra.AddOns.Common;

namespace SettingsExample
{
    /// <summary>
    /// The common library's settings: saves an add-on's settings (encrypted, in Data/Config.dat of the
    /// add-ons' install folder) and loads them back. Usage: SettingsExample [add-on id] [settings XML].
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string addOn = args.Length > 0 ? args[0] : "RenlaTra.AddOns.ClickOnce";
            string xml = args.Length > 1 ? args[1] : "<Config><SaveAndNew>1</SaveAndNew></Config>";
            var settings = new Settings(addOn);
            settings.Save(xml);
            Console.WriteLine(new Settings(addOn).Load().OuterXml);
        }
    }
}
