using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALBEVIO.Host;
using CALBEVIO.UI.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

// The app and the stand-in phone are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALBEVIO.Tests
{
    /// <summary>
    /// Starts the app through the stand-in phone on a new device (a new preferences file) and
    /// drives it as a person would.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected const string ValidIsbn = "9780241385609";

        protected readonly string PreferencesFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".preferences");
        protected readonly StringWriter Output = new StringWriter();
        readonly TextWriter _console = Console.Out;

        protected Phone Phone { get; private set; }

        protected AppTest()
        {
            Console.SetOut(Output);
            Phone = new Phone(PreferencesFile);
            Phone.Start();
        }

        /// <summary>
        /// Stops this device's app and starts it again, as after the phone restarts.
        /// </summary>
        protected void Restart()
        {
            Phone.Stop();
            Phone.Dispose();
            Phone = new Phone(PreferencesFile);
            Phone.Start();
        }

        protected static IEnumerable<string> Texts(Element element)
        {
            return CALBEVIO.Host.Phone.Texts(element);
        }

        protected static IEnumerable<Element> All(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in All(child))
                {
                    yield return descendant;
                }
            }
        }

        protected static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            return All(root).OfType<T>().First(e => match == null || match(e));
        }

        /// <summary>
        /// Types one character after another, as far as the entry's MaxLength lets the keyboard.
        /// </summary>
        protected static void Type(Entry entry, string text)
        {
            foreach (var character in text)
            {
                if ((entry.Text ?? "").Length < entry.MaxLength)
                {
                    entry.Text += character;
                }
            }
        }

        protected void Tap(View view)
        {
            foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>())
            {
                recognizer.SendTapped(view);
            }
        }

        protected void UnlockByTyping()
        {
            Type(Phone.Page.FindByName<Entry>("ISBNEntry"), ValidIsbn);
            Assert.True(Phone.WaitUntil(() => Phone.Page is TracksPage));
        }

        public void Dispose()
        {
            while (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
            }
            Phone.Dispose();
            Console.SetOut(_console);
            File.Delete(PreferencesFile);
        }
    }
}
