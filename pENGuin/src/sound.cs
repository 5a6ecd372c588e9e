/*
 * Keeps a name-to-path table filled by script registration and plays registered sound files on
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Media;

namespace pENGuin
{
    class Sound
    {
        static IDictionary SoundPaths = new Dictionary<string, string>();

        /// <summary>
        /// The first registration of a name wins; later ones are ignored.
        /// </summary>
        public static void Register(string SoundName, string Path) { if (!SoundPaths.Contains(SoundName)) { SoundPaths[SoundName] = Path; } }
        public static void Play(string SoundName) { if (SoundPaths.Contains(SoundName)) { if (File.Exists(SoundPaths[SoundName].ToString())) { new SoundPlayer(SoundPaths[SoundName].ToString()).Play(); } } }
    }
}
