/*
 * Plain data holders for a friend: FacebookFriend keeps a name and id, and FacebookFriendData adds
 * a level and photo link. FacebookFriendData also has a parameterless constructor that sets empty
 * strings and level 0, and a ToString that prints each field with a label.
 */
using UnityEngine;

public class FacebookFriend
{
	public string aka;
	public string uid;

	public FacebookFriend(string aka, string uid)
	{
		this.aka = aka;
		this.uid = uid;
	}
}

public class FacebookFriendData
{
    public string aka;
    public string uid;
    public int level;
    public string photoLink;

    public FacebookFriendData(string aka, string uid, int level, string photoLink)
    {
        this.aka = aka;
        this.uid = uid;
        this.level = level;
        this.photoLink = photoLink;
    }
    public FacebookFriendData()
    {
        this.aka = string.Empty;
        this.uid = string.Empty;
        this.level = 0;
        this.photoLink = string.Empty;
    }
    public override string ToString()
    {
        string outstr = "aka:" + this.aka + " uid:" + this.uid + " level:" + this.level + " photolink:" + this.photoLink;
        return outstr;
    }
}
