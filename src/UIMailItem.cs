/*
 * Fills one mail row from a GameMail with its title, sender and date, and toggles the read and
 * unread icons.
 */
using UnityEngine;

public class UIMailItem : MonoBehaviour {

	public UILabel LableTitle;
	public UILabel LabelFrom;
	public UILabel LabelTime;
	public GameMail gameMail;
	public UISprite spriteIconRead;
	public UISprite spriteIconNoRead;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init(GameMail mail)
	{
		gameMail = mail;
		LableTitle.text = gameMail.title;
		LabelFrom.text = gameMail.from;
		LabelTime.text = gameMail.date;
		// State 1 shows the read icon and 0 the unread one; any other value hides both.
		spriteIconRead.gameObject.SetActive(mail.state == 1);
		spriteIconNoRead.gameObject.SetActive(mail.state == 0);
	}
}
