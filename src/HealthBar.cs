/*
 * Shows health as a UI bar whose width scales with health, and drives spark and fire particles
 * while the bar is changing. Awake records the bar's full width and publishes this instance
 * through the static field. Each Update moves the shown value toward health, at once or by
 * changeSpeed per frame when animateChanges is set.
 */
using UnityEngine.UI;
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public static HealthBar Instance;

	public float maxHealth = 100f;
    public float health = 100f;
    public Image bar;

    public ParticleSystem sparks;
    public int sparkAmount = 40;

    public ParticleSystem fire;
    public int fireAmount = 30;

    float initialWidth;
    float visibleHealth;
    public float changeSpeed = 1.0f;
    public bool animateChanges = false;
    
    void Awake()
    {
        Instance = this;

        initialWidth = bar.rectTransform.rect.width;
        visibleHealth = health;
    }
    
    void Update()
    {
        if (visibleHealth != health)
        {
            if (animateChanges == true)
            {
                // Steps by changeSpeed per frame without overshooting: going from 80 toward 77 at
                // speed 1 gives 79, 78, 77.
                if (health < visibleHealth)
                    visibleHealth = Mathf.Max(visibleHealth - changeSpeed, health);
                else
                    visibleHealth = Mathf.Min(visibleHealth + changeSpeed, health);
            }
            else
            {
                visibleHealth = health;
            }
            
            bar.rectTransform.sizeDelta = new Vector2(visibleHealth / maxHealth * initialWidth, bar.rectTransform.sizeDelta.y);

            // While the bar is changing it shows fire at or below 45% of max and sparks above
            // that. Once it matches health, both effects stop.
            if (visibleHealth <= 0.45 * maxHealth)
            {
                if (sparks.emissionRate != 0)
                    sparks.emissionRate = 0;

                if (fire.emissionRate != fireAmount)
                    fire.emissionRate = fireAmount;
            }
            else
            {
                if (sparks.emissionRate != sparkAmount)
                    sparks.emissionRate = sparkAmount;

                if (fire.emissionRate != 0)
                    fire.emissionRate = 0;
            }
        }
        else
        {
            if (sparks.emissionRate != 0)
                sparks.emissionRate = 0;

            if (fire.emissionRate != 0)
                fire.emissionRate = 0;
        }
    }
}
