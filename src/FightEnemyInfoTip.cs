/*
 * Enemy info tip for fights. Show(name) sets Name, whose setter loads the icon from
 * Prefabs/EnemyIcon/<name> and the enemy prefab from Prefabs/<name>. It then fills in the damage
 * range, both armor labels, a speed label and the damage-type icon. Show fades every cached child
 * Graphic in and schedules Hide after 3s, which fades them out. Calling Show again restarts both
 * the fade and the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FightEnemyInfoTip : MonoBehaviour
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
    /// Collected once in Awake, so Graphics added later are never faded.
    /// </summary>
    UnityEngine.UI.Graphic[] graphics;
    private string _name;
    public string Name
    {
        set
        {
            _name = value;
            // The name has to match a prefab in both folders, and the enemy prefab is read for its
            // Combat and EnemyControl components.
            GameObject icon = Resources.Load<GameObject>("Prefabs/EnemyIcon/"+_name);
            GameObject enemyGo = Resources.Load<GameObject>("Prefabs/" + _name);
            Combat combat = enemyGo.GetComponent<Combat>();
            EnemyControl enemyControl = enemyGo.GetComponent<EnemyControl>();
            _icon.sprite = icon.GetComponent<SpriteRenderer>().sprite;
            _damage.text = combat.AttackMin + "-" + combat.AttackMax;
            // Each armor level maps to a fixed label; a value outside these four cases leaves the
            // previous text.
            switch (combat.PhysicalArmor)
            {
                case ArmorValueType.None:
                    _armorPhysical.text = "None" ;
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
            // Below 0.7 shows Slow, 0.7 up to but not including 1.2 shows Normal, and 1.2 or more
            // shows Fast; e.g. 1.0 gives Normal and 1.2 gives Fast.
            if (enemyControl.moveSpeed < 0.7f)
            {
                _moveSpeed.text = "Slow";
            }
            else if (enemyControl.moveSpeed >= 0.7f && enemyControl.moveSpeed < 1.2f)
            {
                _moveSpeed.text = "Normal";
            }
            else
            {
                _moveSpeed.text = "Fast";
            }

            // Any damage type other than Physics shows the magic icon.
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
        // GetComponentsInChildren returns only active Graphics by default, on this object and
        // below it.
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
            // Killing running tweens first stops an unfinished Hide fade from competing with this
            // fade-in.
            graphic.DOKill(false);
            // The color is reset to white with alpha 0, so any tint set on these Graphics is
            // replaced.
            graphic.color = new Color(1, 1, 1, 0);
            graphic.DOFade(1, 0.4f);
        }
        // Cancelling the pending Hide keeps the tip up for 3s after the latest Show.
        CancelInvoke("Hide");
        Invoke("Hide", 3f);
    }

    public void Hide()
    {
        for (int i = 0; i < graphics.Length; i++)
        {
            var graphic = graphics[i];
            graphic.DOKill(false);
            // Starting from full alpha means Hide always fades out over 0.8s, even if the fade-in
            // had not finished.
            graphic.color = new Color(1, 1, 1, 1);
            graphic.DOFade(0, 0.8f);
        }

    }
}
