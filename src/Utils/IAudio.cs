/*
 * Audio playback contract; each method takes a file name and returns a bool.
 */
namespace calronor.Utils
{
    public interface IAudio
    {
        bool PlayMp3File(string fileName);
        bool PlayWavFile(string fileName);
    }
}
