// Stand-in for Xamarin.Forms' MediaElement, which Xamarin.Forms 5 no longer holds. It plays
// nothing: Play, Pause and Stop print the device event and set CurrentState.
using System;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "Xamarin.Forms")]

namespace Xamarin.Forms
{
    public enum MediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped
    }

    public class FileMediaSource
    {
        public string File { get; set; }
    }

    public class MediaElement : View
    {
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(TimeSpan), typeof(MediaElement), TimeSpan.Zero);

        public TimeSpan Position => (TimeSpan)GetValue(PositionProperty);

        /// <summary>
        /// These are plain properties, unlike the library's MediaElement, where they are bindable.
        /// AutoPlay never starts playback here, as it does there.
        /// </summary>
        public FileMediaSource Source { get; set; }

        public bool ShowsPlaybackControls { get; set; }

        public bool AutoPlay { get; set; }

        public bool KeepScreenOn { get; set; }

        public Aspect Aspect { get; set; }

        public MediaElementState CurrentState { get; private set; } = MediaElementState.Closed;

        public void Play()
        {
            if (Source == null) return;
            CurrentState = MediaElementState.Playing;
            Console.WriteLine("[video] playing " + Source.File);
        }

        public void Pause()
        {
            if (CurrentState == MediaElementState.Playing)
                CurrentState = MediaElementState.Paused;
        }

        public void Stop()
        {
            if (CurrentState != MediaElementState.Playing) return;
            CurrentState = MediaElementState.Stopped;
            Console.WriteLine("[video] stopped");
        }
    }
}
