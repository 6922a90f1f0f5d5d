/*
 * Shows the hero's level, health, damage range, armor and experience bar, and lets the player pick
 * one of the skills, spend skill points on it or reset them. Start fills the level, health, damage
 * and experience fields once, then calls UpdateSkillPanel. The train, reset and select handlers
 * change state through PlayerControl and call UpdateSkillPanel again, so the panel is always
 * redrawn from PlayerControl. currSelectIndex is the only local skill state; it picks the skill
 * whose icon, description, cost check and train button are shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 英雄房间
/// </summary>
public class HeroRoom : UIScene
{
    public Text levelNum;
    public Text health;
    public Text damage;
    public Text armor;
    public Image expImage;
    /// <summary>
    /// Full width of the experience bar in UI units; the drawn width is this times the experience
    /// fraction.
    /// </summary>
    private int expMaxLength = 300;

    public Text skillpoints;
    public Image currSkill;
    public Text skillDesc;
    public Image btnTrain;
    public Material grayM;//置灰skill材质

    private int currSelectIndex = 0;
    /// <summary>
    /// UpdateSkillPanel finds these arrays by building the name "skillLevelImg" + skill index and
    /// using reflection, so each must stay public and keep this naming pattern. There must be one
    /// such field per entry in PlayerControl.SkillsArray. Each array holds one pip image per skill
    /// level.
    /// </summary>
    public Image[] skillLevelImg0=new Image[3];
    public Image[] skillLevelImg1 = new Image[3];
    public Image[] skillLevelImg2 = new Image[3];
    public Image[] skillLevelImg3 = new Image[3];
    public Image[] skillLevelImg4 = new Image[3];
    public Image[] skillSelectKuang = new Image[5];
    public Image[] skillIcons = new Image[5];
    public Text[] textSkillNeedPoint = new Text[5];




    protected override void Start()
    {
        base.Start();
        levelNum.text = PlayerControl.PlayerLevel.ToString();
        health.text = PlayerControl.GetHeroHealth().ToString();
        damage.text = PlayerControl.GetHeroMinDamage().ToString() + "-" + PlayerControl.GetHeroMaxDamage().ToString() ;
        // For example, an experience fraction of 0.5 makes the bar 300 * 0.5 = 150 units wide.
        expImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, expMaxLength * PlayerControl.GetHeroCurrExpPercent());
        UpdateSkillPanel();
    }


    void Update()
    {
        
    }

    private void UpdateSkillPanel()
    {
        this.skillpoints.text = PlayerControl.GetHeroLeftSkillPoint().ToString();
        this.skillDesc.text = PlayerControl.GetHeroSkillDescription(currSelectIndex, PlayerControl.GetHeroSkillLevel(currSelectIndex));
        armor.text = PlayerControl.GetHeroArmoString();
        currSkill.sprite= skillIcons[currSelectIndex].sprite;

        // Training is offered only when the remaining points cover the selected skill's cost and
        // the skill is below MaxHeroSkillLevel. Otherwise the gray material is applied and
        // raycastTarget is turned off, so the button no longer receives clicks.
        if (PlayerControl.GetHeroLeftSkillPoint() >= PlayerControl.GetSkillLevelUpPoint(currSelectIndex) && PlayerControl.GetHeroSkillLevel(currSelectIndex) < PlayerControl.MaxHeroSkillLevel)
        {
            btnTrain.material = null;
            btnTrain.raycastTarget = true;
        }
        else
        {
            btnTrain.material = grayM;
            btnTrain.raycastTarget = false;
        }
        
        Skill[] skills = PlayerControl.SkillsArray;
        for (int i = 0; i < skills.Length; i++)
        {
            string fieldName = "skillLevelImg" + i;
            // Type.GetField(string) only finds public fields. The loop runs over skills.Length, so
            // a skill without a matching skillLevelImgN field or textSkillNeedPoint entry has
            // nothing to draw into.
            System.Reflection.FieldInfo theFieldInfo = this.GetType().GetField(fieldName);
            Image[] levelImages = theFieldInfo.GetValue(this) as Image[];

            for (int j = 0; j < levelImages.Length; j++)
            {
                // Pips below the skill's level are shown and the rest hidden; for example, level 2
                // shows the first two of three.
                if (j < skills[i].Level)
                {
                    levelImages[j].gameObject.SetActive(true);
                }
                else
                {
                    levelImages[j].gameObject.SetActive(false);
                }
            }
            textSkillNeedPoint[i].text = PlayerControl.GetSkillLevelUpPoint(i).ToString();
        }
    }
    /// <summary>
    /// 返回按钮
    /// </summary>
    public void BtnBack()
    {
        PlayCommonBtnPressSound();
        GotoMapRoomScene();
    }

    /// <summary>
    /// hero升级训练
    /// </summary>
    public void BtnTrain()
    {
        PlayCommonBtnPressSound();
        // The panel is refreshed only when AddSkillLevel reports success.
        if (PlayerControl.AddSkillLevel(currSelectIndex))
        {
            UpdateSkillPanel();
        }

    }

    /// <summary>
    /// reset按钮
    /// </summary>
    public void BtnReset()
    {
        PlayCommonBtnPressSound();
        PlayerControl.ResetHeroSkill();
        UpdateSkillPanel();
    }

    /// <summary>
    /// 技能选择
    /// </summary>
    public void BtnSelectSkill(int index)
    {
        PlayCommonBtnPressSound();
        this.currSelectIndex = index;
        // Only the frame at the selected index stays active, so exactly one skill appears
        // selected.
        for (int i = 0; i < skillSelectKuang.Length; i++)
        {
            if (i == currSelectIndex)
            {
                skillSelectKuang[i].gameObject.SetActive(true);
            }
            else
            {
                skillSelectKuang[i].gameObject.SetActive(false);
            }
        }
        UpdateSkillPanel();
    }

    /// <summary>
    /// The back key leaves for the map room, the same as BtnBack but without the button sound.
    /// </summary>
    protected override bool KeyBackHandler()
    {
        GotoMapRoomScene();
        return true;
    }
}
