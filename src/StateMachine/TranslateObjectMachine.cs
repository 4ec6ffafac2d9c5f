/*
 * Singleton state machine for object translation. SetState routes each of Default, Translate,
 * FromShop and Disabled to a handler. Translate and FromShop set the state directly. Default
 * re-runs Init, passing through Disabled, before settling on Default, and Disabled calls Reset.
 */
#region using

using UnityEngine;

#endregion

namespace StateMachine
{
    /// <summary>
    /// Translate object machine.
    /// </summary>
    public class TranslateObjectMachine: AStateMachine<TranslateState>
    {
        #region Variables

        private static readonly TranslateObjectMachine instance;

        #endregion

        #region Contructors

        /// <summary>
        /// The instance is built in the static constructor, and the constructor has no access
        /// modifier, so it is private.
        /// </summary>
        static TranslateObjectMachine()
        {
            instance = new TranslateObjectMachine();
        }

        TranslateObjectMachine()
        {

        }

        #endregion
        #region Properties

        public static TranslateObjectMachine Instance
        {
            get
            {
                return instance;
            }
        }

        #endregion
        #region Private Methods

        protected override void Init()
        {
            base.Init();
            CurState = TranslateState.Disabled;
        }


        void FromShop()
        {
            CurState = TranslateState.FromShop;
        }

        void Translate()
        {
            CurState = TranslateState.Translate;
        }

        void Default()
        {
            this.Init();
            CurState = TranslateState.Default;
        }

        #endregion
        #region Public methods

        public override void SetState(TranslateState value)
        {
            switch(value)
            {
                case(TranslateState.Default):
                    {
                        Default();
                        break;
                    }

                case(TranslateState.Translate):
                    {
                        Translate();
                        break;
                    }

                case(TranslateState.FromShop):
                    {
                        FromShop();
                        break;
                    }

                case(TranslateState.Disabled):
                    {
                        Reset();
                        break;
                    }
            }                
        }

        /// <summary>
        /// Only Disabled counts as the default condition; the Default state does not.
        /// </summary>
        protected override bool CheckDefault()
        {
            return CurState == TranslateState.Disabled;
        }

		/// <summary>
		/// Runs the base reset, then forces Disabled; SetState(Disabled) also ends here.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			CurState = TranslateState.Disabled;
		}

		#endregion
	}
}
