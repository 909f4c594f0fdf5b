using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;

namespace Quaterex.ProjectM.LogicManage
{
    /// <summary>
    /// The player's progress through the guide steps.
    /// </summary>
    public static class UserGuideManager
    {
        public static ConfUserGuideData QueryCurrentStep(PlayerContext player, string location)
        {
            ConfUserGuideData step = LogicDataHelper.ConfigDataLoader.GetUserGuideData(player.userGuideStep);
            if (step == null || step.Location != location)
                return null;
            return step;
        }

        /// <summary>
        /// Moves the player on to the next step when this one is the current one.
        /// </summary>
        public static void FinishStep(PlayerContext player, ConfUserGuideData step)
        {
            if (player.userGuideStep == step.Id)
                player.userGuideStep = step.NextId;
        }
    }
}
