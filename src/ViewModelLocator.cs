/*
 * Creates one shared TracksViewModel on first access and returns that same instance afterwards.
 */
using CALBEVIO.ViewModels;

namespace CALBEVIO
{
    public static class ViewModelLocator
    {
        private static TracksViewModel tracksViewModel;

        public static TracksViewModel TracksViewModel => tracksViewModel ?? (tracksViewModel = new TracksViewModel());
    }
}
