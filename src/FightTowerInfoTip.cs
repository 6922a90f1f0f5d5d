/*
 * Shows a fading info panel for a tower chosen by name. Setting Name loads the tower's icon and
 * main prefab from Resources and fills in the icon, damage range, half-cost sell value, attack
 * speed, and a physical or magic damage icon. Show fades every child graphic in over 0.4 s and
 * restarts a 3 s timer, after which Hide fades them out over 0.8 s.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FightTowerInfoTip : MonoBehaviour {
	public Image _icon;
	public Text _damage;
	public Text _soldGold;
	public Text _attackSpeed;

	private Graphic[] graphics;

	private string _name;

	public Image _imageDamageType;
	public Sprite _physicalDamageIcon;
	public Sprite _magicDamageIcon;

	public string Name {
		get {
			return _name;
		}
		set {
			_name = value;
			GameObject towerIcon = Resources.Load<GameObject>("Prefabs/TowerIcon/" + _name);
			GameObject tower = Resources.Load<GameObject>("Prefabs/" + _name);
			TurretControl turretCon = tower.GetComponent<TurretControl>();
			_icon.sprite = towerIcon.GetComponent<SpriteRenderer>().sprite;
			_damage.text = turretCon.attackMin.ToString() + "-" + turretCon.attackMax.ToString();
			_soldGold.text = (turretCon.buildCost / 2).ToString();
			_attackSpeed.text = turretCon.attackSpeed.ToString() + "s";
			if(turretCon.damageType == DamageType.Physics) {
				_imageDamageType.sprite = _physicalDamageIcon;
			} else {
				_imageDamageType.sprite = _magicDamageIcon;
			}
		}
	}
	
	void Awake()
	{
		// Collected once, so graphics added under the panel later are not faded.
		graphics = this.GetComponentsInChildren<Graphic>();
	}

	void Update () {
	
	}

	public void Show(string name)
	{
		Name = name;
		for(int i = 0; i < graphics.Length; i++)
		{
			Graphic graphic = graphics[i];
			// Killing running tweens first lets a repeated Show start again from transparent
			// instead of fighting a fade-out.
			graphic.DOKill();
			graphic.color = new Color(1,1,1,0);
			graphic.DOFade(1, 0.4f);
		}
		CancelInvoke("Hide");
		Invoke("Hide", 3.0F);
	}

	public void Hide()
	{
		for(int i = 0; i < graphics.Length; i++)
		{
			Graphic graphic = graphics[i];
			graphic.DOKill();
			graphic.color = new Color(1,1,1,1);
			graphic.DOFade(0, 0.8f);
		}
	}
}
