/*
 * Flies a pooled projectile from a soldier toward an enemy's x position along a ballistic arc,
 * then plays a hit effect. StartFire must run first: it reads the BulletInfo, sets the start point
 * and launch speed through InitBulletInfo, and turns movement back on. FixedUpdate then steps the
 * arc and turns the bullet along its velocity. A trigger hit, or falling below y = -2, starts
 * ShowBeAttackEffect, which stops the bullet, swaps it for a pooled effect and returns both to the
 * pool. The coroutine's Task is kept in m_beAttackTask so that OnDestroy can stop it.
 */
using UnityEngine;
using System.Collections;
using Bow.Data;
using Bow.Util;
using Bow.Solider;
using Bow.Audio;

namespace Bow.Soldier
{
    public class AttackBullet : MonoBehaviour
    {
        public Vector3 m_initPos = new Vector3(0, 0, 0);
        public float m_power = 1.0f;
        public float m_angle = 15;
        public float m_gravity = -10;              //重力加速度
        public float m_flyTime = 1;
        public float m_modulus = 1;
        public float m_scaleSize = 1;
        private int m_direction = -1;
        private Vector3 m_initSpeed = new Vector3(0, 0, 0);        //x,y,z初始化方向
        private Vector3 GritySpeed = new Vector3(0, 0, 0);        //y方向速度
        private bool m_bMove = true;
        private float dTime = 0;
        private Vector3 currentAngle = new Vector3();
        private Task m_beAttackTask = null;
        private GameObject m_effect = null;

        private Scripts.Data.BulletInfo m_info;
        private SoldierContext m_enemyContext = null;
        private GameObject m_beAttackEffect;

        // Use this for initialization
        void Start()
        {

        }

        internal void StartFire(Scripts.Data.BulletInfo bullet, int direction, Vector3 soldierPos, float enemyPosX, PublicData.Player.SoldierType enemyType)
        {
            dTime = 0;
            m_direction = direction;
            m_info = bullet;
            // An effect of the last flight may still be waiting to go back to the pool; this
            // flight's hit must not wait for it.
            m_beAttackEffect = null;

            m_initPos = m_info.FirePos;
            // The firing offset is mirrored with the facing. With FirePos.x = 0.5, direction 1
            // gives -0.5 and direction -1 gives 0.5, so after the subtraction below the bullet
            // starts 0.5 ahead of the soldier in the way it faces. The y and z offsets are
            // subtracted unchanged.
            m_initPos.x = m_info.FirePos.x * m_direction * -1;
            m_initPos = soldierPos - m_initPos;
            this.transform.position = m_initPos;
            m_gravity = m_info.Gravity;
            m_modulus = m_info.PowModules;
            m_angle = m_info.FireAngle;
            m_flyTime = m_info.FlyTime;
            m_scaleSize = m_info.BulletSize;
            //使用数据工具箱内的方案时，夹角数据设置15度即可，力度根据战士距离攻击目标的距离为参数计算得到
            m_power = Mathf.Abs(enemyPosX - this.transform.position.x) * m_modulus;
            InitBulletInfo();
            m_effect = this.transform.FindChild("Effect").gameObject;
            m_effect.SetActive(true);
            m_bMove = true;
        }

        private void InitBulletInfo()
        {
            // Zeroes the falling speed so a reused bullet starts with no downward velocity left
            // over from its last flight.
            currentAngle = GritySpeed = Vector3.zero;
            //计算炮弹初始方向
            m_initSpeed = Quaternion.Euler(new Vector3(0f, 0f, m_angle * m_direction)) * Vector3.right * m_power * m_direction;

            // The launch vector always points upward. For direction 1 and 15 degrees it is
            // power*(cos15, sin15); for direction -1 the rotation is -15 and the -1 factor flips
            // both parts, giving power*(-cos15, sin15). The heading atan(vy/vx) is 15 or -15
            // degrees, and the mirrored x scale makes both cases tilt up.
            currentAngle.z = Mathf.Atan((m_initSpeed.y + GritySpeed.y) / m_initSpeed.x) * Mathf.Rad2Deg;
            this.transform.localScale = new Vector3(m_scaleSize * m_direction, m_scaleSize, m_scaleSize);
            this.transform.eulerAngles = currentAngle;
        }

        /// <summary>
        /// Freezes the bullet where it is and hides its trail child; FixedUpdate does nothing while
        /// m_bMove is false.
        /// </summary>
        private void StopMove()
        {
            m_bMove = false;
            m_effect.SetActive(false);
        }

        /// <summary>
        /// Only soldiers of another camp start a hit, and soldiers of the same camp are passed
        /// through. Any collider without a SoldierContext is handled as the castle.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            m_enemyContext = other.gameObject.GetComponent<SoldierContext>();

            if (m_enemyContext != null)
            {
                if (m_enemyContext.Camp != m_info.Camp)
                {
                    m_beAttackTask = new Task(ShowBeAttackEffect(0.1f), true);
                }
            }
            else
            {
                AttackCastleEffect();
            }
        }

        /// <summary>
        /// A castle hit uses the same 0.1 s delayed effect as a soldier hit and also plays the
        /// castle impact sound.
        /// </summary>
        private void AttackCastleEffect()
        {
            m_beAttackTask = new Task(ShowBeAttackEffect(0.1f), true);
            AudioManager.Instance.Play(AudioName.AttackCastle, true);
        }

        /// <summary>
        /// The null check on m_beAttackEffect makes repeated hits during the delay spawn only one
        /// effect. Each coroutine releases the effect it made, even when the bullet has flown
        /// again since.
        /// </summary>
        IEnumerator ShowBeAttackEffect(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (m_beAttackEffect == null)
            {
                StopMove();
                GameObject effect = m_beAttackEffect = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName(m_info.BeAttackEffect, this.transform.parent, true);
                m_beAttackEffect.transform.position = this.transform.position;
                // The effect has already copied the bullet's position, so the bullet can go back
                // to the pool at once.
                LuaFramework.ObjectPoolManager.Instance.PoolDestroy(this.gameObject);
                yield return new WaitForSeconds(1.0f);
                LuaFramework.ObjectPoolManager.Instance.PoolDestroy(effect);
                // Clearing the field lets the next hit on this reused bullet spawn an effect
                // again.
                m_beAttackEffect = null;
                m_enemyContext = null;
            }
        }

        void FixedUpdate()
        {
            if (m_bMove)
            {
                // Each fixed step adds speed: the falling speed is gravity times the elapsed
                // flight time, added to the fixed launch speed. With gravity -10, after 0.5 s the
                // vertical speed has dropped by 5.
                GritySpeed.y = m_gravity * (dTime += Time.fixedDeltaTime);
                this.transform.position += (m_initSpeed + GritySpeed) * Time.fixedDeltaTime;

                // Keeps the bullet pointed along its current velocity, so it tips downward once vy
                // turns negative.
                currentAngle.z = Mathf.Atan((m_initSpeed.y + GritySpeed.y) / m_initSpeed.x) * Mathf.Rad2Deg;
                this.transform.eulerAngles = currentAngle;

                // A shot that hits nothing still ends here: below y = -2 the effect plays at once
                // at the point of the fall.
                if (this.transform.position.y < -2f)
                {
                    m_beAttackTask = new Task(ShowBeAttackEffect(0f), true);
                }
            }
        }

        /// <summary>
        /// Stops the most recent effect Task, if one is set, when this object is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (m_beAttackTask != null)
            {
                m_beAttackTask.Stop();
                m_beAttackTask = null;
            }
        }
    }
}
