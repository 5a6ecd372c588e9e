/*
 * Runs the built pENGuin program under mono inside a pseudo-terminal made by script, then checks
 * what the terminal printed. Game writes a game script to a fresh temp folder and builds the shell
 * command for it. Run starts that command, types the given keys, can wait for a condition before
 * typing one last 'k', and returns the captured output. Each test feeds a small script and matches
 * its lines, escape sequences or, for sounds, the bytes ALSA wrote to a file.
 */
using System.Diagnostics;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Four levels above the test binaries' folder, kept with a trailing separator so the paths
        /// below can be joined with plain string concatenation.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../"));
        static readonly string Penguin = Root + "pENGuin/bin/pENGuin.exe";
        const string Banner = "The game has ended. Press any button to exit.";

        static string Game(string Lines, string Exe = null)
        {
            var GamePath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "game.txt");
            File.WriteAllText(GamePath, Lines);
            // script hands the command to a shell, so the single quotes keep paths that contain
            // spaces as one argument.
            return $"mono '{Exe ?? Penguin}' '{GamePath}'";
        }

        // Runs a command in a terminal, types the keys, and types one more key once Ready holds.
        static string Run(string Command, string Keys = "", Func<bool> Ready = null, string Home = null)
        {
            // -q hides script's own messages, -e passes on the child's exit code, -c runs Command,
            // and /dev/null discards the typescript so stdout carries only the terminal's output.
            var Info = new ProcessStartInfo("script", ["-qec", Command, "/dev/null"]) { RedirectStandardInput = true, RedirectStandardOutput = true };
            Info.Environment["TERM"] = "xterm";
            if (Home != null) { Info.Environment["HOME"] = Home; }
            using var Terminal = Process.Start(Info);
            // Reading starts before any keys are written so a full output pipe cannot stall the
            // program.
            var Output = Terminal.StandardOutput.ReadToEndAsync();
            Terminal.StandardInput.Write(Keys);
            Terminal.StandardInput.Flush();
            if (Ready != null) { Assert.True(SpinWait.SpinUntil(Ready, 20000)); Terminal.StandardInput.Write('k'); Terminal.StandardInput.Flush(); }
            // A hung program fails the test after 20 seconds instead of blocking the run.
            Assert.True(Terminal.WaitForExit(20000));
            return Output.Result;
        }

        [Fact]
        public void GameFilePlaysItsLinesThenEnds()
        {
            Assert.Matches("first\r\nsecond\r\n(\r\n)+=+\r\n" + Banner, Run(Game("first\nsecond\n"), "k"));
            Assert.Contains("No game could be loaded", Run($"mono '{Penguin}' /missing/game.txt", "k"));
            Assert.DoesNotContain(Banner, Run($"mono '{Penguin}'"));
        }

        [Fact]
        public void TitleIsSetAndCommentsAreHidden()
        {
            var Output = Run(Game("_TITLE Ice Land\n'' hidden note\nshown\n"), "k");
            Assert.Contains("\u001b]0;Ice Land\a", Output);
            Assert.DoesNotContain("hidden note", Output);
        }

        [Fact]
        public void WaitKeyTakesOnlyItsKeysAndIfLastKeyGoesTo()
        {
            var Output = Run(Game("_WAIT ANY_KEY\n_WAIT KEY_Y N\n_IF LASTKEY Y chose yes\n_IF LASTKEY N _GOTO 6\nskipped\nlanded\n"), "yxnk");
            Assert.DoesNotContain("chose yes", Output);
            Assert.DoesNotContain("skipped", Output);
            Assert.Contains("landed\r\n", Output);
        }

        [Fact]
        public void ClearClearsTheScreenAndExitEndsAtOnce()
        {
            var Output = Run(Game("before\n_CLEAR\ncleared\n_EXIT\nnever\n"));
            // ESC [H moves the cursor home and ESC [2J erases the screen.
            Assert.Matches("before\r\n\u001b\\[H\u001b\\[2Jcleared", Output);
            Assert.DoesNotContain("never", Output);
            Assert.DoesNotContain(Banner, Output);
        }

        [Fact]
        public void DefinesAreTakenAndNotShown()
        {
            // y sends _GOTO 1 back to the first line, so the defines run twice. n then falls
            // through to "shown".
            var Output = Run(Game("_DEFINE STRING Name Pen Guin\n_DEFINE INT Age 3\n_DEFINE BOOL Cold true\n_WAIT KEY_Y N\n_IF LASTKEY Y _GOTO 1\nshown\n"), "ynk");
            Assert.DoesNotContain("_DEFINE", Output);
            Assert.Matches("shown\r\n[\\s\\S]*" + Banner, Output);
        }

        [Fact]
        public void RegisteredSoundIsPlayedThroughAlsa()
        {
            var Folder = Directory.CreateTempSubdirectory().FullName;
            var Raw = Folder + "/out.raw";
            // 16000 bytes are 8000 16-bit mono samples at 8000 Hz, one second of sound.
            var Data = Enumerable.Range(0, 16000).Select(I => (byte)I).ToArray();
            Directory.CreateDirectory(Folder + "/bin");
            Directory.CreateDirectory(Folder + "/src/sounds");
            File.Copy(Penguin, Folder + "/bin/pENGuin.exe");
            // Run sets HOME to Folder, so ALSA reads this file and writes the default device's raw
            // bytes into Raw.
            File.WriteAllText(Folder + "/.asoundrc", $"pcm.!default {{ type file; slave.pcm \"null\"; file \"{Raw}\"; format \"raw\" }}");
            using (var Wav = new BinaryWriter(File.Create(Folder + "/src/sounds/beep one.wav")))
            {
                // The RIFF size is 36 plus the data length, the fmt chunk is 16 bytes long, and
                // the two 1 values mean PCM and mono.
                Wav.Write("RIFF"u8); Wav.Write(36 + Data.Length); Wav.Write("WAVEfmt "u8); Wav.Write(16); Wav.Write((short)1); Wav.Write((short)1);
                Wav.Write(8000); Wav.Write(16000); Wav.Write((short)2); Wav.Write((short)16); Wav.Write("data"u8); Wav.Write(Data.Length); Wav.Write(Data);
            }
            // The sound's file name contains a space, and "never" was never registered, yet "beep"
            // must still play.
            var Command = Game("_REGSOUND beep beep one.wav\n_PLAYSOUND never\n_PLAYSOUND beep\n", Folder + "/bin/pENGuin.exe");
            // ALSA's file plugin keeps the last half second of the one second sound until the device closes at exit.
            Run(Command, "", () => File.Exists(Raw) && new FileInfo(Raw).Length >= Data.Length / 2, Folder);
            Assert.Equal(Data, File.ReadAllBytes(Raw));
        }

        [Fact]
        public void DevelopmentTestServerStartsTheServer()
        {
            var Server = Root + "DevelopmentTestServer/src/DevelopmentTestServer/bin/Debug/net48/DevelopmentTestServer.exe";
            Assert.Contains("Player.IO development server stand-in started with debugging.", Run($"mono '{Server}'"));
        }
    }
}
