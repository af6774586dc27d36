/*
 * Holds one leaderboard entry: a name, a score, an optional id, an avatar sprite and a Type. The
 * Type marks the entry as the player, an NPC or a friend from a social source. ChangePic turns a
 * downloaded texture into the avatar sprite, raises AvatarUpdated, and also sets the bound Image
 * if Pic is assigned. SetAvatar and the Avatar setter replace the sprite without raising the event
 * or touching Pic.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class Friend
{
    public event Action<Sprite> AvatarUpdated;

    private Sprite _avatar;
    private string _id;
    private string _name;
    private Type _type;

	//This index value is used to stamp items in the LeaderBoardDataList
	public int Rank = -1;

	public uint Score { get; set; }
    public Sprite Avatar { get { return _avatar; } set { _avatar = value; } }
    public string Name { get { return _name; } }
    public string ID { get { return _id; } }
    public Image Pic { get; set; }
    public bool NPC { get { return _type == Type.NPC; } }
    public bool IsMe { get { return _type == Type.ME; } }
    /// <summary>
    /// Only the two friend types count, so SOCIALPLATFORM_GLOBAL, NPC, ME and UNDEFINED entries are
    /// not friends.
    /// </summary>
    public bool IsFriend { get { return _type == Type.FACEBOOK_FRIEND || _type == Type.SOCIALPLATFORM_FRIEND; } }
    public Type FriendType { get { return _type; } }

    public Friend(Sprite avatar, string name, uint score, Type type)
    {
        _avatar = avatar;
        _name = name;
        this.Score = score;
        _type = type;
    }

    public Friend(string id, string name, uint score, Type type)
    {
        _id = id;
        _name = name;
        this.Score = score;
        _type = type;
    }

    public void SetAvatar(Sprite avatar)
    {
        _avatar = avatar;
    }

    public void ChangePic(Facebook.Unity.IGraphResult result)
    {
        ChangePic(result.Texture);
    }

    public void ChangePic(Texture2D Texture)
    {
        // The sprite covers the whole texture and has its pivot at the bottom-left corner (0,0).
        _avatar = Sprite.Create(Texture, new Rect(0, 0, Texture.width, Texture.height), new Vector2(0, 0));
        OnAvatarUpdated(_avatar);
        if (Pic == null)
        {
            return;
        }
        Pic.sprite = _avatar;
    }

    protected virtual void OnAvatarUpdated(Sprite avatar)
    {
        // Copying the event into a local before the null check means an unsubscribe between the
        // check and the call cannot cause a null invoke.
        var handler = AvatarUpdated;
        if (handler != null) handler(avatar);
    }

    public enum Type
    {
        UNDEFINED,
        ME,
        NPC,
        FACEBOOK_FRIEND,
        SOCIALPLATFORM_FRIEND,
        SOCIALPLATFORM_GLOBAL
    }
}
