/*
 * Singleton state machine for a two-part completion. After Init, the friends and me signals may
 * arrive in either order, and whichever comes second moves the state to FBComplete. SetState never
 * assigns its argument directly: it routes Init, FBFriendsComplete and FBMeComplete to handlers
 * that choose the next state from the current one, and it ignores other values. Disabled is the
 * state after Init and Reset.
 */
#region using

using UnityEngine;

#endregion

namespace StateMachine
{
    /// <summary>
    /// Facebook state machine.
    /// </summary>
    public class FacebookStateMachine : AStateMachine<FacebookState>
    {
        #region Variables

        private static readonly FacebookStateMachine instance;

        #endregion

        #region Contructors

        /// <summary>
        /// The static constructor creates the single instance on first use of the type, and the
        /// private constructor prevents other instances.
        /// </summary>
        static FacebookStateMachine()
        {
            instance = new FacebookStateMachine();
        }

        private FacebookStateMachine()
        {
        }

        #endregion
        #region Properties

        public static FacebookStateMachine Instance
        {
            get
            {
                return instance;
            }
        }

        #endregion
        #region Private methods

        protected override void Init()
        {
            base.Init();
			CurState = FacebookState.Disabled;
        }

        private void FbFriendsComplete()
        {
            switch (_state)
            {
                case FacebookState.Init:
                    CurState = FacebookState.FBFriendsComplete;
                    break;
                case FacebookState.FBMeComplete:
                    CurState = FacebookState.FBComplete;
                    break;
            }
        }

        private void FbMeComplete()
        {
            // Mirrors the friends handler: from Init a me signal gives FBMeComplete, and after
            // FBFriendsComplete it gives FBComplete. Any other current state is left unchanged.
            switch (CurState)
            {
                case FacebookState.Init:
                    CurState = FacebookState.FBMeComplete;
                    break;
                case FacebookState.FBFriendsComplete:
                    CurState = FacebookState.FBComplete;
                    break;
            }
        }

        private void InitComplete()
        {
            // Re-running Init sets Disabled first, then the state moves to Init.
            this.Init();
            CurState = FacebookState.Init;
        }

        #endregion
        #region Public Methods

        public override void SetState(FacebookState value)
        {
            switch (value)
            {
                case(FacebookState.Init):
                    InitComplete();
                    break;
                case(FacebookState.FBFriendsComplete):
                    FbFriendsComplete();
                    break;
                case(FacebookState.FBMeComplete):
                    FbMeComplete();
                    break;
            }
        }

        protected override bool CheckDefault()
        {
			return CurState == FacebookState.Disabled;
		}

		public override void Reset()
		{
			base.Reset();
			CurState = FacebookState.Disabled;
		}

		#endregion
	}
}
