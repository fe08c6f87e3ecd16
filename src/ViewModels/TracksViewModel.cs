/*
 * Builds the list of 97 numbered tracks shown on the tracks page, each with a border colour chosen
 * by its number range. Choosing a track opens a single shared media player popup. The same Tracks
 * collection is handed to that player, which relies on its order to step between tracks.
 */
using Xamarin.Forms;
using CALBEVIO.UI.Pages;
using System.Collections.ObjectModel;
using CALBEVIO.Models;
using CALBEVIO.UI;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using Rg.Plugins.Popup.Services;
using System;
using System.Windows.Input;

namespace CALBEVIO.ViewModels
{
    public class TracksViewModel: BaseViewModel
    {
        #region ICommand Properties
        public ICommand ShowMediaPlayerCommand { get; private set; }
        #endregion

        #region Properties
        public ObservableCollection<Track> Tracks { get; set; }

        public Action OpenMenu { get; set; }
        #endregion

        #region Commands
        public Command OpenMenuCommand => new Command(() => OpenMenu());
        #endregion

        /// <summary>
        /// Created once with the view model and reused for every track selection, so the player
        /// keeps its state between openings.
        /// </summary>
        readonly MediaPlayerPage mediaPlayerPage = new MediaPlayerPage();

        #region Life-Cycle
        public TracksViewModel()
        {
            ShowMediaPlayerCommand = new Command<Track>(ShowMediaPlayer);
            Initialise();
        }
        #endregion

        #region Private methods
        public void Initialise()
        {
            Tracks = new ObservableCollection<Track>();
            // Produces tracks 1 to 97, with Tracks[i] numbered i + 1, which is the order
            // MediaPlayerViewModel's previous and next commands depend on.
            for (int trackIndex = 1; trackIndex < 98; trackIndex++)
            {
                Tracks.Add(new Track
                {
                    TrackNumber = trackIndex.ToString(),
                    BorderColour = GetButtonBorderColour(trackIndex)
                });
            }
            OnPropertyChanged("Tracks");

            mediaPlayerPage.ViewModel.Tracks = Tracks;
        }

        private void ShowMediaPlayer(Track audioTrack)
        {
            // Selecting the track first loads its audio. PushAsync isn't awaited, so the analytics
            // event is logged without waiting for the popup to appear.
            mediaPlayerPage.ViewModel.SelectedTrack = audioTrack;
            PopupNavigation.Instance.PushAsync(mediaPlayerPage, true);

            Analytics.TrackEvent("ShowMediaPlayer", new Dictionary<string, string>
            {
                { "audioTrack", audioTrack.TrackNumber }
            });
        }

        Color GetButtonBorderColour(int trackNumber)
        {
            // The ranges are contiguous: 1 to 3, 4 to 8, 9 to 29, 30 to 42, 43 to 64, 65 to 73, 74
            // to 94 and 95 to 97, so track 50 gets ButtonLightBlue. Numbers outside 1 to 97, which
            // Initialise never produces, also fall back to ButtonLightBlue.
            if (0 < trackNumber && trackNumber < 4)
            {
                return ColourPalette.ButtonDarkPink;
            }
            else if (3 < trackNumber && trackNumber < 9)
            {
                return ColourPalette.ButtonGreen;
            }
            else if (8 < trackNumber && trackNumber < 30)
            {
                return ColourPalette.ButtonPink;
            }
            else if (29 < trackNumber && trackNumber < 43)
            {
                return ColourPalette.ButtonLightGreen;
            }
            else if (42 < trackNumber && trackNumber < 65)
            {
                return ColourPalette.ButtonLightBlue;
            }
            else if (64 < trackNumber && trackNumber < 74)
            {
                return ColourPalette.ButtonYellow;
            }
            else if (73 < trackNumber && trackNumber < 95)
            {
                return ColourPalette.ButtonPurple;
            }
            else if (94 < trackNumber && trackNumber < 98)
            {
                return ColourPalette.ButtonOrange;
            }
            else
            {
                return ColourPalette.ButtonLightBlue;
            }
        }

        #endregion
    }
}
