/*
 * Drives a popup audio player that plays one track at a time from a shared track list, using a
 * single ISimpleAudioPlayer created in the constructor. Setting SelectedTrack loads the matching
 * embedded audio resource and resets the time labels and the slider. The play, pause, seek and
 * skip commands then act on that loaded audio. The slider counts in hundredths of a second, and
 * while audio plays a 10 ms timer copies the player position into it, which also refreshes the
 * elapsed label.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.ObjectModel;
using Plugin.SimpleAudioPlayer;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using CALBEVIO.Models;

namespace CALBEVIO.ViewModels
{
    public class MediaPlayerViewModel : BaseViewModel
    {
        readonly ISimpleAudioPlayer _simpleAudioPlayer;

        /// <summary>
        /// Assigned from outside the class. The previous and next commands assume that entry i
        /// holds the track whose TrackNumber is i + 1.
        /// </summary>
        public ObservableCollection<Track> Tracks { get; set; }

        private Track _selectedTrack;
        public Track SelectedTrack
        {
            get
            {
                return _selectedTrack;
            }
            set
            {
                // Every assignment, even of the same track, reloads the audio through
                // InitialisePlayer. That stops any playback and resets the slider to zero.
                _selectedTrack = value;
                InitialisePlayer();
                OnPropertyChanged("SelectedTrack");
            }
        }

        private const string PlayButtonImageResource = "CALBEVIO.UI.Images.play_button.svg";
        private const string PauseButtonImageResource = "CALBEVIO.UI.Images.pause_button.svg";
        private string _playButtonImage = PlayButtonImageResource;
        public string PlayButtonImage
        {
            get
            {
                return _playButtonImage;
            }
            set
            {
                _playButtonImage = value;
                OnPropertyChanged("PlayButtonImage");
            }
        }

        private string _elapsed = "00:00";
        public string Elapsed
        {
            get
            {
                return _elapsed;
            }
            set
            {
                _elapsed = value;
                OnPropertyChanged("Elapsed");
            }
        }

        private string _duration = "00:00";
        public string Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
                OnPropertyChanged("Duration");
            }
        }

        private double _sliderMaximum = 10;
        public double SliderMaximum
        {
            get
            {
                return _sliderMaximum;
            }
            set
            {
                _sliderMaximum = value;
                OnPropertyChanged("SliderMaximum");
            }
        }

        private double _sliderValue;
        /// <summary>
        /// Slider positions are seconds times 100. A 125.4 s track gives SliderMaximum 12540, and a
        /// SliderValue of 6540 maps back to 65.4 s.
        /// </summary>
        const int sliderUnits = 100;
        public double SliderValue
        {
            get
            {
                return _sliderValue;
            }
            set
            {
                _sliderValue = value;
                OnPropertyChanged("SliderValue");
                // Rounds to whole seconds before formatting minutes and seconds. For example, 6540
                // / 100 = 65.4, which rounds to 65 and shows as 01:05.
                Elapsed = $"{TimeSpan.FromSeconds(Math.Round(_sliderValue/sliderUnits)):mm}:{TimeSpan.FromSeconds(Math.Round(_sliderValue/sliderUnits)):ss}";
            }
        }
        public MediaPlayerViewModel()
        {
            _simpleAudioPlayer = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            // When audio finishes on its own, only the button image is reset. The slider stays
            // where the last timer tick left it.
            _simpleAudioPlayer.PlaybackEnded += (sender, e) => { PlayButtonImage = PlayButtonImageResource; };
        }

        public Command PlayTrackCommand
        {
            get
            {
                return new Command(() =>
                {
                    if (_simpleAudioPlayer.IsPlaying)
                    {
                        Pause();
                    }
                    else
                    {
                        Play();
                    }
                });
            }
        }

        public Command PreviousTrackCommand
        {
            get
            {
                return new Command(() =>
                {
                    // TrackNumber is one-based while Tracks is zero-based. Track "5" becomes 4
                    // here and selects Tracks[3], which is track 4. On track "1" the index becomes
                    // 0, so the selection doesn't change.
                    var trackIndex = Convert.ToInt16(SelectedTrack.TrackNumber);
                    trackIndex -= 1;
                    if (trackIndex > 0)
                    {
                        SelectedTrack = Tracks[trackIndex - 1];
                    }
                });
            }
        }

        public Command NextTrackCommand
        {
            get
            {
                return new Command(() =>
                {
                    // For track "5" the index becomes 6, which is within Count, and Tracks[5]
                    // holds track 6. On the last track the index exceeds Count and the selection
                    // stays.
                    var trackIndex = Convert.ToInt16(SelectedTrack.TrackNumber);
                    trackIndex += 1;
                    if (trackIndex <= Tracks.Count)
                    {
                        SelectedTrack = Tracks[trackIndex - 1];
                    }
                });
            }
        }

        public Command CloseCommand
        {
            get
            {
                return new Command(() =>
                {
                    if (_simpleAudioPlayer.IsPlaying)
                    {
                        _simpleAudioPlayer.Stop();
                    }
                    PopupNavigation.Instance.PopAsync(true);
                });
            }
        }

        public Command DragStartCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Pausing at drag start stops the position timer, because its callback returns
                    // IsPlaying. The timer therefore can't overwrite the slider while the user
                    // moves it.
                    Pause();
                });
            }
        }

        public Command DragStopCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Converts the slider's hundredths back to seconds for Seek, then resumes play
                    // from that point.
                    _simpleAudioPlayer.Seek(SliderValue / sliderUnits);
                    Play();
                });
            }
        }

        void InitialisePlayer()
        {
            PlayButtonImage = PlayButtonImageResource;
            LoadTrack(SelectedTrack.TrackNumber);
        }

        void LoadTrack(string track)
        {
            // Track "7" becomes the resource CALBEVIO.Media.07.m4a, while numbers with two or more
            // digits are used unchanged. If no such resource exists, the previously loaded audio,
            // duration and slider are left as they were.
            var stream = GetStreamFromFile($"{track.PadLeft(2, '0')}.m4a");
            if (stream != null)
            {
                if (_simpleAudioPlayer.IsPlaying)
                {
                    _simpleAudioPlayer.Stop();
                }
                _simpleAudioPlayer.Load(stream);
                // The duration is formatted without rounding, so 125.9 s shows as 02:05, whereas
                // the elapsed label rounds the same value to 02:06.
                Duration = $"{TimeSpan.FromSeconds(_simpleAudioPlayer.Duration):mm}:{TimeSpan.FromSeconds(_simpleAudioPlayer.Duration):ss}";
                SliderValue = 0;
                SliderMaximum = _simpleAudioPlayer.Duration * sliderUnits;
            }
        }

        void Play()
        {
            _simpleAudioPlayer.Play();
            PlayButtonImage = PauseButtonImageResource;
            // Syncs the slider at once, so a resumed track doesn't wait for the first timer tick.
            SliderValue = _simpleAudioPlayer.CurrentPosition * sliderUnits;

            Device.StartTimer(new TimeSpan(0, 0, 0, 0, 10), () =>
            {
                // The slider only moves forward here, and a position not greater than SliderValue
                // leaves it unchanged. Returning IsPlaying stops the timer after a pause, a stop
                // or the end of the track.
                if ((_simpleAudioPlayer.CurrentPosition * sliderUnits) > SliderValue)
                {
                    SliderValue = _simpleAudioPlayer.CurrentPosition * sliderUnits;
                }
                return _simpleAudioPlayer.IsPlaying;
            });
        }

        void Pause()
        {
            _simpleAudioPlayer.Pause();
            PlayButtonImage = PlayButtonImageResource;
        }

        Stream GetStreamFromFile(string filename)
        {
            // Audio is embedded in the assembly containing App, under the "CALBEVIO.Media." prefix.
            Assembly assembly = typeof(App).GetTypeInfo().Assembly;
            var audioFilesPath = "CALBEVIO.Media.";
            return assembly.GetManifestResourceStream(audioFilesPath + filename);
        }
    }
}
