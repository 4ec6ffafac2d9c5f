using System.Linq;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Convenience delegate for handling an invitation. This is called when
    /// the game is already in the foreground and an invitation is received
    /// from the server. The delegate takes an Invitation, and a boolean. The
    /// boolean is true when the user has tapped a notification to trigger the
    /// display of the invitation, and false when the invitation is simply
    /// received by the client when the game is in the foreground. If the boolean
    /// is true, the implementer should clear any UI not relevant to an
    /// invitation and prepare to display the invitation with
    /// PlayGamesPlatform.GetInvitationInbox.
    /// </summary>
    public delegate void InvitationReceivedDelegate(Invitation invitation,
                                                    bool shouldAutoAccept);
}
