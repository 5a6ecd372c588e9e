/*
 * Runs a line-based text game script given as the first argument. A first pass over the loaded
 * lines applies the title and replaces comment lines with an ignore marker, so line positions stay
 * the same. A second pass interprets each line in order: lines starting with an underscore handle
 * jumps, waits, sounds and variables, and any other line is printed as-is. The last key accepted
 * by a key wait is kept so that later conditional lines can test it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace pENGuin
{
    class Program
    {
        private static Dictionary<string, string> GLOBAL_DICT_GameStrings = new Dictionary<string, string>();
        private static Dictionary<string, int> GLOBAL_DICT_GameInts = new Dictionary<string, int>();
        private static Dictionary<string, bool> GLOBAL_DICT_GameBools = new Dictionary<string, bool>();
        private static string[] GLOBAL_GameLines;

        static void WriteLine(string Content, bool AppendLine = true) { Console.Write(Content); if (AppendLine) { Console.Write("\n"); } } // Writes a line to the console
        static void NewLine() => Console.Write("\n"); // Writes a new line to the console
        static void INPUT_KeyToAdvance() => Console.ReadKey(true); // executes Console.ReadKey()

        static void Main(string[] args)
        {
            Console.Title = "pENGuin";
            if (args.Length < 1) { Environment.Exit(0); } // if no arguments were specified, exit.
            string LoadPath = args[0];
            if (File.Exists(LoadPath))
            {
                GLOBAL_GameLines = File.ReadAllLines(LoadPath);
                int Index = 0;
                foreach (string Line in GLOBAL_GameLines)
                {
                    // Substring(7) skips the six-character marker plus one space, so "_TITLE My
                    // Game" sets the title to "My Game".
                    if (Line.StartsWith("_TITLE")) { Console.Title = Line.Substring(7); GLOBAL_GameLines[Index] = "_IGNORE"; }
                    if (Line.StartsWith("''")) { GLOBAL_GameLines[Index] = "_IGNORE"; } // ignores comments
                    Index++;


                }
                Index = 0;
            
                string LastKeyPressed = "";

                for (int I = 0; I < GLOBAL_GameLines.Length; I++)
                {
                    string Line = GLOBAL_GameLines[I];

                    // A conditional line runs its tail only when the third word equals the last
                    // accepted key: "_IF LASTKEY A _GOTO 5" becomes "_GOTO 5" after key A;
                    // otherwise the line becomes empty and later prints as a blank line.
                    if (Line.StartsWith("_IF")) { if (Line.StartsWith("_IF LASTKEY")) { var LineSplit = Line.Split(); if (LineSplit[2] == LastKeyPressed) { Line = ""; int LoopIndex = 0; foreach (string Word in LineSplit) { if (LoopIndex < 3) { LoopIndex++; continue; } Line += Word + " "; } Line = Line.Substring(0, Line.Length - 1); } else { Line = ""; } } }
                    if (Line.StartsWith("_GOTO")) { I = int.Parse(Line.Substring(6)) - 2; continue; }
                    if (Line == "_EXIT") { Environment.Exit(0); }
                    if (Line == "_CLEAR") { Console.Clear(); continue; }
                    // Words from the third onward are rejoined with single spaces and appended to
                    // the sounds folder path, so file names containing spaces still resolve.
                    if (Line.StartsWith("_REGSOUND")) { var LineSplit = Line.Split(); var SoundName = LineSplit[1]; var WordIndex = -1; var SoundPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../src/sounds/")); foreach (string Word in LineSplit) { WordIndex += 1; if (WordIndex >= 2) { SoundPath += (WordIndex > 2 ? " " : "") + Word; } } Sound.Register(SoundName, SoundPath); continue; }
                    if (Line.StartsWith("_PLAYSOUND")) { Sound.Play(Line.Split()[1]); continue; }

                    if (Line == ("_IGNORE")) { continue; }
                    // wait
                    if (Line.StartsWith("_WAIT")) 
                    {
                        // wait for any key
                        if (Line == "_WAIT ANY_KEY") { INPUT_KeyToAdvance(); continue; }
                        // wait for key {x}
                        if (Line.StartsWith("_WAIT KEY_")) 
                        { 
                            // Substring(10) leaves space-separated key names that are compared
                            // against ConsoleKey names, as in "_WAIT KEY_Y N"; other keys are read
                            // and ignored until one matches.
                            string[] KeysToWaitFor = Line.Substring(10).Split(); 
                            ConsoleKeyInfo KeyPressed = new ConsoleKeyInfo();
                            bool GameShouldContinue = false;
                            while (!GameShouldContinue)
                            {
                                KeyPressed = Console.ReadKey(true);
                                foreach (string Key in KeysToWaitFor) 
                                { 
                                    if (KeyPressed.Key.ToString() == Key) { LastKeyPressed = KeyPressed.Key.ToString(); GameShouldContinue = true; break; } 
                                }
                            }
                            continue; 
                        }
                    }
                    if (Line.StartsWith("_DEFINE"))
                    {
                        var LineSplit = Line.Split();

                        // String values take every word after the name, each followed by a space,
                        // so the stored text keeps a trailing space.
                        if (LineSplit[1] == "STRING") { string Content = ""; int DefineIndex = 0; foreach (string Word in LineSplit) { if (DefineIndex < 3) { DefineIndex++; } else { Content += Word + " "; } } GLOBAL_DICT_GameStrings[LineSplit[2]] = Content; }
                        if (LineSplit[1] == "INT") { GLOBAL_DICT_GameInts[LineSplit[2]] = int.Parse(LineSplit[3]); }
                        if (LineSplit[1] == "BOOL") { GLOBAL_DICT_GameBools[LineSplit[2]] = bool.Parse(LineSplit[3]); }
                        continue;
                    }
                    // else
                    WriteLine(Line);
                }
            }
            else { WriteLine("No game could be loaded", false); }

            NewLine();
            NewLine();
            NewLine();
            NewLine();
            NewLine();
            WriteLine("================================");
            WriteLine("The game has ended. Press any button to exit.");
            INPUT_KeyToAdvance();
        }
    }
}
