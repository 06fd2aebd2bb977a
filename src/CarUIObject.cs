/*
 * Drives one car's picture in the menu. SetCarUIObject shows or hides the armor, turbo and gun
 * parts and picks wheel sprites from the car's upgrade levels in GameData. The Animate methods
 * play a newly bought part: it drops in from 1.2 screen heights above and, on landing, calls
 * CarDownAnimation. That method dips the body by moveAnimationDistance, springs it back and plays
 * the drill sound halfway down. Start must have cached the music controller before any bounce's
 * sound call fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarUIObject : MonoBehaviour
{
    public int carId;
    public RectTransform carBody;
    public Vector2 moveAnimationDistance;
    public float animationTime = 0.5f;
    public RectTransform[] armors;
    public Image[] wheelImgs;
    public Image[] wheelForAnimImgs;
    public RectTransform turbo;
    public RectTransform gun;
    public Sprite[] wheelSprites;
    public bool isOnMap;
    public Image lockImg;
    public Image sheetImg;

    MenuMusicController menuMusicController;

    void Start()
    {
        menuMusicController = GameObject.FindGameObjectWithTag("MusicController").GetComponent<MenuMusicController>();
    }

    public void CarDownAnimation(float delay)
    {
        // A body that is already moving is left alone, because each leg's target is taken from the
        // current position and stacked tweens would shift the resting spot. When several parts
        // land together, only the first one bounces and plays the sound.
        if (LeanTween.isTweening(carBody))
        {
            return;
        }
        // With animationTime 0.5 the dip takes 0.5 s after the delay and the elastic return takes
        // 1.5 s. The dip target is fixed at call time, not when the delay ends.
        LeanTween.move(carBody, carBody.anchoredPosition + moveAnimationDistance, animationTime).setOnComplete
        (

            () => {               
                LeanTween.move(carBody, carBody.anchoredPosition - moveAnimationDistance, animationTime * 3).setEase(LeanTweenType.easeOutElastic );
            }       
        ).setDelay(delay);

        // Fires halfway through the dip, so delay 1 with animationTime 0.5 fires at 1.25 s.
        LeanTween.delayedCall(delay + animationTime / 2, () =>
        {
            menuMusicController.PlayDrillSound();
        }
            );      
    }

    public void SetCarUIObject() {
        if (isOnMap)
        {
            lockImg.gameObject.SetActive(false);
            sheetImg.gameObject.SetActive(false);
        }
        SetCarUIObjectUpdates();
    }

    public void AnimateGun(float delay)
    {
        // The gun is lifted 1.2 screen heights and tweened back by the same amount, so it lands
        // where it started. For example, y 10 on a 1000-pixel screen goes to 1210 and then back to
        // 10 over 0.2 s.
        gun.anchoredPosition = new Vector2(gun.anchoredPosition.x, gun.anchoredPosition.y + Screen.height * 1.2f);
        gun.gameObject.SetActive(true);
        LeanTween.moveY(gun, gun.anchoredPosition.y - Screen.height * 1.2f, 0.2f).setOnComplete(() =>
        CarDownAnimation(0)
        ).setDelay(delay);
    }

    void AnimateUgrade(int armorIdx,float delay)
    {
        armors[armorIdx].anchoredPosition = new Vector2(armors[armorIdx].anchoredPosition.x, armors[armorIdx].anchoredPosition.y + Screen.height * 1.2f);
        armors[armorIdx].gameObject.SetActive(true);
        LeanTween.moveY(armors[armorIdx], armors[armorIdx].anchoredPosition.y - Screen.height * 1.2f, 0.2f).setOnComplete(() =>
        CarDownAnimation(0)
        ).setDelay(delay);
    }

    public void AnimateArmor(int lastArmorBoughtIdx, int numberOfUpgradeBought, float delay)
    {
        // Animates the half-open range that ends before the last bought index, all with the same
        // delay. For example, last 3 with 2 bought animates armors 1 and 2.
        int firstArmor =  lastArmorBoughtIdx - numberOfUpgradeBought;
        for (int i = firstArmor; i < lastArmorBoughtIdx; i++) {
            AnimateUgrade(i, delay);
        }
    }

    public void AnimateTurbo(float delay)
    {
        turbo.anchoredPosition = new Vector2(turbo.anchoredPosition.x, turbo.anchoredPosition.y + Screen.height * 1.2f);
        turbo.gameObject.SetActive(true);
        LeanTween.moveY(turbo, turbo.anchoredPosition.y - Screen.height * 1.2f, 0.2f).setOnComplete(() =>
        CarDownAnimation(0)
            ).setDelay(delay);
    }

    public void AnimateWheels(float delay)
    {
        CarDownAnimation(delay);
        // The wheel sprites swap at the bottom of the dip. Level 1 uses wheelSprites[0], and level
        // 0 keeps the current sprites.
        LeanTween.delayedCall(animationTime / 2 + delay, () =>
        {
            int lvl = GameData.GetCarUpgradeLevel(carId, 1);
            for (int i = 0; i < wheelImgs.Length; i++)
            {
                if (lvl == 0)
                {
                    break;
                }
                wheelImgs[i].sprite = wheelSprites[lvl - 1];
            }
            }
        );    
    }

    public void UnlockAnimation()
    {
        Color temp = Color.white;
        temp.a = 0;
        // Lock and sheet fade to transparent white over 0.35 s after a 0.15 s delay, while the
        // lock rises 80 units over 0.5 s.
        LeanTween.color(lockImg.rectTransform, temp, 0.35f).setDelay(0.15f);
        LeanTween.color(sheetImg.rectTransform, temp, 0.35f).setDelay(0.15f);
        LeanTween.move(lockImg.rectTransform, lockImg.rectTransform.anchoredPosition + new Vector2(0, 80), 0.5f);
    }

    public void SetCarUIObjectUpdates()
    {
        // Everything is hidden first so that parts from a previously shown car don't remain. Then
        // upgrade 2 turns on the first n armors, upgrade 1 picks the wheel sprite, and upgrades 0
        // and 3 show the turbo and the gun when their level is nonzero.
        for (int i = 0; i < armors.Length; i++)
        {
            armors[i].gameObject.SetActive(false);
        }
        turbo.gameObject.SetActive(false);
        gun.gameObject.SetActive(false);

        int lvl = GameData.GetCarUpgradeLevel(carId, 2);
        // The armors array needs at least as many entries as the armor level.
        for (int i = 0; i < lvl; i++)
        {
            if (lvl == 0)
            {
                break;
            }
            armors[i].gameObject.SetActive(true);
        }
        lvl = GameData.GetCarUpgradeLevel(carId, 1);
        for (int i = 0; i < wheelImgs.Length; i++) 
        {
            if (lvl == 0)
            {
                break;
            }
            wheelImgs[i].sprite = wheelSprites[lvl - 1];
        }
        lvl = GameData.GetCarUpgradeLevel(carId, 0);
        if (lvl != 0)
            turbo.gameObject.SetActive(true);
        lvl = GameData.GetCarUpgradeLevel(carId, 3);
        if (lvl != 0)
            gun.gameObject.SetActive(true);

        gameObject.SetActive(true);
    }
}
