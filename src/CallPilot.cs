/*
 * Shows a GameDriver's portrait, name, rank icon and rank name, plus the name and image of its
 * card. PilotInfo stores the driver and fills the widgets; Fresh refills them from the stored
 * pilot, so pilot must be set first. A click hands that stored pilot to UIPilotPanel.
 */
using UnityEngine;

public class CallPilot : MonoBehaviour {
	
    public UITexture		pilotimage;
	public UILabel pilotname;
	public UISprite       pilotdegree;
	public UILabel degreename;
    public UILabel	robotname;
    public UITexture	robotimage;
    public GameDriver pilot;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void	Fresh()
	{
		pilotimage.mainTexture = ResourceManager.LoadIcon( pilot.icon() );
		pilotname.text = string.Format( "{0}", pilot.name());
		pilotdegree.spriteName = string.Format( "{0}", pilot.GetMR().icon );
		degreename.text = string.Format( "{0}", pilot.GetMR().name );
		robotname.text = string.Format( "{0}", pilot.card.GetName() );
		robotimage.mainTexture = ResourceManager.LoadIcon( pilot.card.icon1() );
	}


	public void	PilotInfo( GameDriver gd )
	{
		pilot = gd;
		pilotimage.mainTexture = ResourceManager.LoadIcon( gd.icon() );
		pilotname.text = string.Format( "{0}", gd.name());
		pilotdegree.spriteName = string.Format( "{0}", gd.GetMR().icon );
		degreename.text = string.Format( "{0}", gd.GetMR().name );
		robotname.text = string.Format( "{0}", gd.card.GetName() );
		robotimage.mainTexture = ResourceManager.LoadIcon( gd.card.icon1() );
	}
	/// <summary>
	/// Sends the driver last given to PilotInfo, or set in the inspector, to the pilot panel.
	/// </summary>
	void	OnClick()
	{
		UIPilotPanel.Instance.UIPilotInfo( pilot );
	}

}
