using System;
using Quaterex.ProjectM.Config;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A card's info. onStart runs when it starts; back stops it and runs onReturn.
    /// </summary>
    public class CardInfoUITask : SimpleInfoUITask
    {
        private ConfCardInfo _card;
        private Action _onReturn;
        private Action _onStart;

        public CardInfoUITask() : base(typeof(CardInfoUITask).Name) { }

        public void SetupOnStart(ConfCardInfo card, string mode, Action onReturn, Action onStart)
        {
            _card = card;
            _onReturn = onReturn;
            _onStart = onStart;
        }

        protected override bool OnStart()
        {
            if (_onStart != null)
                _onStart();
            return base.OnStart();
        }

        protected override string GetTitle() { return _card.CharacterName; }

        protected override void OnClose()
        {
            Stop();
            if (_onReturn != null)
                _onReturn();
        }
    }
}
