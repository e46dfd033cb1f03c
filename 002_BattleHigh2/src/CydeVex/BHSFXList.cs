/*
 * Keeps a caller-owned list of playing SoundEffectInstance objects next to named sound banks, with
 * static helpers that create, pause, resume, stop and prune those instances. AddSFXInstance plays
 * a new instance and appends it, and runs a cleanup pass once the list holds more than 50 entries.
 * UpdateSFXInstanceList drops stopped instances at once, while EmptySFXInstanceList stops and
 * disposes everything. Every helper takes the list by ref and changes it in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace CydeVex
{
    public struct BHSFXList
    {
        public List<SoundEffectInstance> SFXIntList;
        public SoundEffect Buzz, MenuClick, MenuSelect;
        public SoundEffect[] Jumps;
        public Dictionary<string, SoundEffect> Attacks;
        /// <summary>
        /// Updates internal Instance list
        /// </summary>
        public static void UpdateSFXInstanceList(ref List<SoundEffectInstance> sfxList)
        {
            // Walks backwards so that removing an entry never shifts an index that is still to be
            // visited.
            for (int i = sfxList.Count - 1; i >= 0; i--)
            {
                if (sfxList[i].State == SoundState.Stopped)
                {
                    sfxList[i].Dispose();
                    sfxList.Remove(sfxList[i]);
                }
            }
        }
        /// <summary>
        /// Prunes in two passes. A stopped instance is only disposed here and stays in the list
        /// until a later call finds it IsDisposed and removes it. Any exception is written to the
        /// console and ends the rest of that pass.
        /// </summary>
        public static void CleanSFXInstanceList(ref List<SoundEffectInstance> sfxList)
        {
            int listCount = sfxList.Count - 1;
            try {
                for (int i = listCount; i >= 0; i--)
                {
                    if (sfxList[i].IsDisposed)
                    {
                        sfxList.Remove(sfxList[i]);
                    }
                    else
                    {
                        if (sfxList[i].State == SoundState.Stopped)
                        {
                            sfxList[i].Dispose();
                        }
                    }
                }
            }

            catch (Exception caught)
            {
                System.Console.WriteLine(caught);
            }
        }
        public static void EmptySFXInstanceList(ref List<SoundEffectInstance> sfxList)
        {
            foreach (SoundEffectInstance sound in sfxList)
            {
                if (!sound.IsDisposed)
                {
                    sound.Stop();
                    sound.Dispose();
                }
            }
            sfxList.Clear();
        }
        public static void PauseResumeSFXInstanceList(ref List<SoundEffectInstance> sfxList, bool pause)
        {
            foreach (SoundEffectInstance sound in sfxList)
            {
                // IsDisposed is tested first so State is never read on a disposed instance;
                // stopped sounds are skipped for both pause and resume.
                if (!sound.IsDisposed && sound.State != SoundState.Stopped)
                {
                    if (pause)
                    {
                        sound.Pause();
                    }
                    else
                    {
                        sound.Resume();
                    }
                }
            }
        }
        public static void AddSFXInstance(ref List<SoundEffectInstance> sfxList, SoundEffect sfx)
        {
            AddSFXInstance(ref sfxList, sfx, 1f, 0f, 0f);
        }
        public static void AddSFXInstance(ref List<SoundEffectInstance> sfxList, SoundEffect sfx, float vol, float pitch, float pan = 0)
        {
            SoundEffectInstance instance;
            instance = sfx.CreateInstance();
            instance.Volume = vol;
            instance.Pitch = pitch;
            instance.Pan = pan;
            instance.Play();
            sfxList.Add(instance);
            // The 51st entry starts a cleanup. Stopped sounds are only disposed on that pass, so
            // the count can stay above 50 until a later add removes them.
            if (sfxList.Count > 50)
            {
                CleanSFXInstanceList(ref sfxList);
            }
        }
    }
}
