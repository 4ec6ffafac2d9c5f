/*
 * Friend window holding a friend item prefab, a title label and an invite label; InviteFriend
 * answers a click with the click sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FriendWindow : Window
{
    public GameObject friendItemPrefab;
    public UILabel titleLabel;
    public UILabel buttonInviteLabel;

    protected override void Initialization()
    {
        
    }

    public void InviteFriend()
    {
        SoundManager.Instance.PlaySingle("Click");
    }

    public void FirdFriend()
    {
        
    }

    public void ClearInputField()
    {
        
    }
}
