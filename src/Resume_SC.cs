/*
 * Runs the resume screen as a static singleton: OnEnable registers the instance, fetches its GUI
 * component and four named sprites, and resets itself. Show records which controller opened the
 * screen, shows the GUI and moves this object's own machine to SHOW.
 */
using UnityEngine;
using Drakkar;

public class Resume_SC : State_Controller {
    
	public static bool visible =  false;
	
	internal GUIDriver Resume = new GUIDriver();

	internal DrakkarGUI gui;
	
	internal Drakkar.Sprite s_Continue;
	
	internal Drakkar.Sprite s_Restart;
	
	internal Drakkar.Sprite s_Monete;
	internal Drakkar.Sprite s_Medaglia;
	
	public static Resume_SC instance = null;
	
	internal State_Controller parent;
	
	internal bool saved = false;
	
    internal bool showed;
	void OnEnable () {
		// Show reads this instance, so OnEnable must run first.
		instance = this;
		gui = GetComponent<DrakkarGUI>();
		s_Continue = gui.GetSprite("Continue");
        s_Restart = gui.GetSprite("Restart");
        s_Medaglia = gui.GetSprite("Medaglia");
        s_Monete = gui.GetSprite("Monete");
		Reset();
		saved = false;
	}
	
    /// <summary>
    /// Remembers which controller opened the screen, then puts its own machine in SHOW.
    /// </summary>
    public static void Show(State_Controller owner)
    {
        // The opening controller is stored in parent.
        instance.parent = owner;
        instance.gui.Show();
        visible = true;
        instance.State_Machine.Change_State((byte)Resume_SM.STATES.SHOW);        
    }
	

	
}
