using UnityEngine;

public class SettingBanner : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField] string androidUrl;
    [SerializeField] string iosUrl;

    [Header("Имя лого или баннера RU")]
    [SerializeField] string ruSpriteName;

    [Header("Имя лого или баннера ENG")]
    [SerializeField] string engSpriteName;

    [Header("Если лого отдельно, то закинуть тут")]
    [SerializeField] UISprite logoSprite;
#pragma warning restore 0649

	void Start()
	{
        if (logoSprite == null)
        {
            if(Lang.GetCurrLanguage() == "ru")
            {
                GetComponent<UISprite>().spriteName = ruSpriteName;
            }
            else
            {
                GetComponent<UISprite>().spriteName = engSpriteName;
            }
        }
        else
        {
            if(Lang.GetCurrLanguage() == "ru")
            {
                logoSprite.spriteName = ruSpriteName;
            }
            else
            {
                logoSprite.spriteName = engSpriteName;
            }
        }
	}

    public void OnBannerClick()
    {
        if (NetworkManager.checkInternetQuick())
        {
#if UNITY_ANDROID
            Application.OpenURL(androidUrl);
#else
            Application.OpenURL(iosUrl);
#endif
        }
    }
}
