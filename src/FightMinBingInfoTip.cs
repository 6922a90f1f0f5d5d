/*
 * Info tip for MinBing units during fights, built like the enemy tip but reading MinBingControl.
 * Show(name) assigns Name, which loads Prefabs/MinBingIcon/<name> and Prefabs/<name> and fills in
 * the damage, both armor labels, a speed label and the damage-type icon. Show then fades the
 * cached child Graphics in over 0.4s and schedules Hide in 3s, which fades them out over 0.8s.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FightMinBingInfoTip : MonoBehaviour
{
    public Image _icon;
    public Text _damage;
    public Text _armorPhysical;
    public Text _armorMagic;
    public Text _moveSpeed;
    public Image _imageDamageType;
    public Sprite _physicalDamageIcon;
    public Sprite _magicDamageIcon;
    /// <summary>
    /// Filled in Awake; Show and Hide fade only these Graphics.
    /// </summary>
    UnityEngine.UI.Graphic[] graphics;
    private string _name;
    public string Name
    {
        set
        {
            _name = value;
            // The icon prefab comes from a folder separate from the unit prefab, and both must
            // exist under this name.
            GameObject icon = Resources.Load<GameObject>("Prefabs/MinBingIcon/" + _name);
            GameObject minBingGo = Resources.Load<GameObject>("Prefabs/" + _name);
            Combat combat = minBingGo.GetComponent<Combat>();
            MinBingControl minBingControl = minBingGo.GetComponent<MinBingControl>();
            _icon.sprite = icon.GetComponent<SpriteRenderer>().sprite;
            _damage.text = combat.AttackMin + "-" + combat.AttackMax;
            // The same four-level label mapping is used for physical and magic armor; any other
            // value keeps the previous text.
            switch (combat.PhysicalArmor)
            {
                case ArmorValueType.None:
                    _armorPhysical.text = "None";
                    break;
                case ArmorValueType.Low:
                    _armorPhysical.text = "Low";
                    break;
                case ArmorValueType.Medium:
                    _armorPhysical.text = "Medium";
                    break;
                case ArmorValueType.Hight:
                    _armorPhysical.text = "Hight";
                    break;
            }
            switch (combat.MagicArmor)
            {
                case ArmorValueType.None:
                    _armorMagic.text = "None";
                    break;
                case ArmorValueType.Low:
                    _armorMagic.text = "Low";
                    break;
                case ArmorValueType.Medium:
                    _armorMagic.text = "Medium";
                    break;
                case ArmorValueType.Hight:
                    _armorMagic.text = "Hight";
                    break;
            }
            // Uses the same thresholds as the enemy tip, e.g. a speed of 0.5 shows Slow and 1.5
            // shows Fast.
            if (minBingControl.moveSpeed < 0.7f)
            {
                _moveSpeed.text = "Slow";
            }
            else if (minBingControl.moveSpeed >= 0.7f && minBingControl.moveSpeed < 1.2f)
            {
                _moveSpeed.text = "Normal";
            }
            else
            {
                _moveSpeed.text = "Fast";
            }

            // Physics shows the physical icon; every other damage type shows the magic icon.
            if (combat.DamagesType == DamageType.Physics)
            {
                _imageDamageType.sprite = _physicalDamageIcon;
            }
            else
            {
                _imageDamageType.sprite = _magicDamageIcon;
            }
        }
        get
        {
            return _name;
        }
    }
    void Awake()
    {
        // Only Graphics active at Awake time are cached.
        graphics = this.GetComponentsInChildren<UnityEngine.UI.Graphic>();
    }
    void Update()
    {

    }
    public void Show(string name)
    {
        Name = name;
        for (var i = 0; i < graphics.Length; i++)
        {
            var graphic = graphics[i];
            graphic.DOKill(false);
            // The color is forced to white with alpha 0 before fading to 1, replacing any tint.
            graphic.color = new Color(1, 1, 1, 0);
            graphic.DOFade(1, 0.4f);
        }
        // The pending Hide is cancelled first, so each Show gives a full 3s before fading out.
        CancelInvoke("Hide");
        Invoke("Hide", 3f);
    }

    public void Hide()
    {
        for (int i = 0; i < graphics.Length; i++)
        {
            var graphic = graphics[i];
            graphic.DOKill(false);
            // Fading always starts from full opacity, so the fade-out takes 0.8s even after an
            // interrupted fade-in.
            graphic.color = new Color(1, 1, 1, 1);
            graphic.DOFade(0, 0.8f);
        }

    }
}
