/*
 * Plays a configured sound: it looks up the sound row by id, loads the row's clip through
 * Resources, and plays it once on the client's shared audio source.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using UnityEngine;

namespace Quaterex.ProjectM.CommonUtility
{
    public static class PMCommonUtility
    {
        /// <summary>
        /// Plays the clip of that id in the Sound table.
        /// </summary>
        public static void PlaySoundWithID(string id)
        {
            ConfSound sound = LogicDataHelper.ConfigDataLoader.GetSoundInfo(id);
            if (sound == null)
            {
                Debug.LogError("No sound " + id);
                return;
            }
            AudioClip clip = Resources.Load(sound.Path) as AudioClip;
            GameClient.instance.audioSource.PlayOneShot(clip);
        }
    }
}
