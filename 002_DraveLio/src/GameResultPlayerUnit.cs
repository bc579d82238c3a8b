/*
 * Fills a small player entry with face, name, numbered player label, level, tier sprite and team
 * colours. Entries are staggered sideways by index: Dark moves left and every other team moves
 * right.
 */
using UnityEngine;

public class GameResultPlayerUnit : MonoBehaviour {
	public UISprite faceSprite;
	public UILabel nameLabel;
	public UILabel playerNumberLabel;
	public UILabel playerLevelLabel;
	public UISprite playerTierSprite;
	public GameEmoticon emoticon;

	public UISprite frameSprite;
	public UISprite emotionFrameSprite;

	public void SetUnit(PlayerData _playerData, int _arrayIndex)
	{
		if (_playerData.team == TeamType.Dark)
		{
			// Each index moves the entry 20 units; index 3 on Dark shifts x by -60.
			gameObject.transform.SetLocalPositionX(gameObject.transform.localPosition.x + -20 * _arrayIndex);
		}
		else
		{
      gameObject.transform.SetLocalPositionX(gameObject.transform.localPosition.x + 20 * _arrayIndex);
		}

		faceSprite.spriteName = _playerData.property.CardId + "";
		nameLabel.text = _playerData.nickname + "";
		// The label is 1-based, so index 0 shows "Player1".
		playerNumberLabel.text = string.Format("Player{0}", _arrayIndex + 1);
		playerLevelLabel.text = string.Format("Lv.{0}", _playerData.accountLevel);
		playerTierSprite.spriteName = "icon_death";

		if(_playerData.team == TeamType.Dark)
		{
			frameSprite.color = Color.red;
			emotionFrameSprite.spriteName = "Chat_Red";
		}
		else
		{
			frameSprite.color = Color.blue;
			emotionFrameSprite.spriteName = "Chat_Blue";
		}
	}
}
