using UnityEngine;
using Drakkar;

/// <summary>
/// A pickup. The hero touching it sends Game_SC the message of its type (a key instead becomes the
/// hero's CurrentKey), then it disappears. Bonus prefabs are pooled in the spawner under their
/// type's name ("COIN", "HEALTH", ...).
/// </summary>
public class Bonus : DrakkarTrigger
{
    // Game_SM's pickup messages in BONUS_TYPE order; KEY has none.
    private static readonly string[] Messages =
    {
        "Coin++", "Health++", "Gun++", "Energy++", null, "Add_Bat", "Add_Pistol", "Add_Shock",
        "Leghold++", "Saw++", "Add_Knife", "Add_Katana", "Add_Axe", "Add_Uzi", "Add_Plasma",
        "Add_Laser", "Freeze++", "Mine++", "Add_Shotgun", "Add_Bazooka", "Add_LSword", "Add_Dark",
        "Vamp++", "AirStrike++", "Laser++"
    };

    public const float POPUP_TIME = 0.5f;

    public BONUS_TYPE Type;

    private Vector3 popFrom;

    public static void SpawnBonus(Transform at, BONUS_TYPE type)
    {
        if (D_MainSpawner.spawn(type.ToString(), at))
            D_MainSpawner.instance.tr.GetComponent<Bonus>().PopUp(at.position);
    }

    /// <summary>
    /// Places the bonus at from and makes it hop there; Game_SC.BonusPopUpCurve gives the height
    /// over the hop.
    /// </summary>
    public void PopUp(Vector3 from)
    {
        popFrom = from;
        transform.position = from;
        Tweener.LerpCall(this, Hop, null, POPUP_TIME, Game_SC.instance.BonusPopUpCurve);
    }

    private void Hop(float height)
    {
        transform.position = popFrom + Vector3.up * height;
    }

    public override void TriggerEnter(Collider coll)
    {
        if (Type == BONUS_TYPE.KEY)
        {
            Charlie_SC.instance.CurrentKey = Type.ToString();
            D_MainSpawner.spawn(Game_SC.instance.KeyTakenFX, transform);
        }
        else Game_SC.instance.Get_Msg(Messages[(int)Type]);

        gameObject.SetActive(false);
    }
}
