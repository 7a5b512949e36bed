/*
 * Hurts the player on trigger contact. Only colliders tagged Player are affected: a sound chosen
 * by the damage type plays at their position and the damage goes to their HealthSystem. When this
 * object also has a Bullet and an Animator, it stops the bullet, sets the hit animation and
 * destroys itself 0.33 seconds later.
 */
using System.Collections;
using UnityEngine;

public class DamageSource : MonoBehaviour
{
    [SerializeField] private float _damage;
    
    [SerializeField] private AudioClip _physicalSound;
    [SerializeField] private AudioClip _acidSound;

    [SerializeField] private DamageType _type;

    public enum DamageType
    {
        Physical,
        Acid
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag != "Player") return;

        AudioClip clip = null;
        switch (_type)
        {
            case DamageType.Physical:
                clip = _physicalSound;
                break;
            case DamageType.Acid:
                clip = _acidSound;
                break;
        }

        AudioSource.PlayClipAtPoint(clip, other.gameObject.transform.position);
        
        other.gameObject.GetComponent<HealthSystem>().TakeDamage(_damage);

        if (GetComponent<Bullet>() != null && GetComponent<Animator>() != null)
        {
            GetComponent<Bullet>().enabled = false;
            StartCoroutine(DestroyAfterAnimation());
        }
    }

    private IEnumerator DestroyAfterAnimation()
    {
        gameObject.GetComponent<Animator>().SetBool("isHit", true);
        yield return new WaitForSeconds(0.33f);
        Destroy(gameObject);
    }


    public void SetDamage(float damage)
    {
        _damage = damage;
    }
}
