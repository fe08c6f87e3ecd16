// Starts the app on the stand-in phone, prints the page it opens on with the texts it shows, then
// sends the app to sleep and ends.
using System;
using CALBEVIO.Host;

using (var phone = new Phone())
{
    phone.Start();
    phone.Pump(500);
    Console.WriteLine(phone.Page.GetType().Name + ":");
    foreach (var text in Phone.Texts(phone.Page))
    {
        Console.WriteLine("  " + text);
    }
    phone.Stop();
}
