/*
 * Gives a soldier a timed invulnerability skill: UpdateSelf advances a cooldown and, while
 * fighting with the skill ready, sends itself a buff whose effect switches canBeAttacked through
 * the WuDi methods.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class MinBingControl21:MinBingControl,IWuDi
{
	private float wuDiTimeCounter;             //计数器
	public float wuDiCD = 35.0f;     //技能CD
	public float wuDiTime = 8;       //无敌时长

	protected override void Start()
	{
		base.Start();
		// Starting at the full cooldown makes the skill usable in the first fight.
		wuDiTimeCounter = wuDiCD;
	}

	protected override void UpdateSelf()
	{
		if (wuDiTimeCounter < wuDiCD)
		{
			wuDiTimeCounter += Time.deltaTime;
		}

		if (State == CharacterState.Fighting && wuDiTimeCounter >= wuDiCD)
		{
			// The timer restarts at activation, so the default 35 s cooldown includes the 8 s of
			// invulnerability.
			wuDiTimeCounter = 0;
			//持续性无敌状态生成
			List<BuffDebuff> buffs = new List<BuffDebuff>();
			BuffDebuff buff = new BuffDebuff21(wuDiTime);
			buff.caster = gameObject;
			buff.reciever = gameObject;
			buffs.Add(buff);
			//生成无敌效果
			SendMessage("ProcessNewEffect", buffs);
		}
	}

	/// <summary>
	///  进入无敌状态的变量控制
	/// </summary>
	public void WuDi()
	{
		combat.canBeAttacked = false;
	}

	/// <summary>
	/// 无敌状态用完的变量控制
	/// </summary>
	public void WuDiDone()
	{
		combat.canBeAttacked = true;
	}
}
