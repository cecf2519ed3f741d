/*
 * Flies a bullet along the same kind of arc from an inspector start point toward scene objects,
 * and keeps relaunching it while it misses. SoldierPos and EnemyPos must be assigned in the scene,
 * and InitBulletInfo puts the bullet at the inspector value m_initPos. FixedUpdate steps the arc.
 * A trigger hit freezes the bullet and spawns a boom effect at EnemyPos, loaded from Resources.
 * Falling below y = -10 makes Update call StartFire again with the last BulletInfo, so a missed
 * shot repeats over and over.
 */
using UnityEngine;
using System.Collections;
using Bow.Data;
using Bow.Util;
using Bow.Audio;

namespace Bow.Soldier
{
    public class AttackBulletTest : MonoBehaviour
    {
        public Vector3 m_initPos = new Vector3(0, 0, 0);
        public float m_power = 1.0f;
        public float m_angle = 15;
        public float m_gravity = -10;              //重力加速度
        public float m_flyTime = 1;
        public float m_modulus = 1;
        public GameObject SoldierPos;
        public GameObject EnemyPos;
        public float m_scaleSize = 1;
        private int m_direction = 1;
        private Vector3 m_initSpeed = new Vector3(0, 0, 0);        //x,y,z初始化方向
        private Vector3 GritySpeed = new Vector3(0, 0, 0);        //y方向速度
        private bool m_bMove = true;
        private float dTime = 0;
        private Vector3 currentAngle = new Vector3();
        private Task m_landingTask = null;
        private GameObject m_effect = null;

        private Scripts.Data.BulletInfo m_info;
        private GameObject m_beAttackEffect;

        // Use this for initialization
        void Start()
        {
        }

        /// <summary>
        /// Only power, position and heading are recomputed here. Angle, gravity, modulus and size
        /// keep their inspector values.
        /// </summary>
        internal void StartFire(Scripts.Data.BulletInfo bullet, int direction, Vector3 soldierPos, Vector3 enemyPos, PublicData.Player.SoldierType enemyType)
        {
            dTime = 0;
            m_direction = direction;
            m_info = bullet;

            //使用数据工具箱内的方案时，夹角数据设置15度即可，力度根据战士距离攻击目标的距离为参数计算得到
            // Measured from the start point that InitBulletInfo moves the bullet to.
            m_power = Mathf.Abs(enemyPos.x - m_initPos.x) * m_modulus;
            InitBulletInfo();
            m_effect = this.transform.FindChild("Effect").gameObject;
            m_effect.SetActive(true);
            m_bMove = true;
        }

        /// <summary>
        /// Unlike the pooled bullet, this version also puts the bullet back at m_initPos, which is
        /// what makes each relaunch from Update restart the arc from the same point.
        /// </summary>
        private void InitBulletInfo()
        {
            currentAngle = GritySpeed = Vector3.zero;
            //计算炮弹初始方向
            m_initSpeed = Quaternion.Euler(new Vector3(0f, 0f, m_angle * m_direction)) * Vector3.right * m_power * m_direction;

            currentAngle.z = Mathf.Atan((m_initSpeed.y + GritySpeed.y) / m_initSpeed.x) * Mathf.Rad2Deg;
            //设置炮弹初始位置
            this.transform.position = m_initPos;
            this.transform.localScale = new Vector3(m_scaleSize * m_direction, m_scaleSize, m_scaleSize);
            this.transform.eulerAngles = currentAngle;
        }

        IEnumerator ArrowLandingTask()
        {
            yield return new WaitForSeconds(m_flyTime);
            m_bMove = false;
            m_effect.SetActive(false);
            InitBulletInfo();
            LuaFramework.ObjectPoolManager.Instance.PoolDestroy(this.gameObject);
            m_landingTask.Stop();
            m_landingTask = null;
        }

        /// <summary>
        /// Any collider stops the bullet, with no camp check, and the bullet stays where it hit.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            m_bMove = false;
            Task effectTask = new Task(ShowBeAttackEffect(), true);
        }

        IEnumerator ShowBeAttackEffect()
        {
            // This null check keeps trigger entries during the one-second effect from spawning a
            // second effect.
            if (m_beAttackEffect == null)
            {
                string name = "Effect/BeAttackEffect/BeAttack_Boom";
                GameObject effectPrefab = Resources.Load<GameObject>("Prefabs/" + name);
                m_beAttackEffect = (GameObject)Instantiate(effectPrefab);
                // The effect sits beside EnemyPos in the hierarchy and is placed on it, not at the
                // bullet, with unit local scale.
                m_beAttackEffect.transform.parent = EnemyPos.transform.parent;
                m_beAttackEffect.transform.localScale = Vector3.one;
                m_beAttackEffect.transform.position = EnemyPos.transform.position;
 
                yield return new WaitForSeconds(1.0f);
                // The effect was made with Instantiate rather than taken from the pool, so it is
                // destroyed outright.
                DestroyImmediate(m_beAttackEffect);
                m_beAttackEffect = null;
            }
        }

        void FixedUpdate()
        {
            if (m_bMove)
            {
                // Vertical speed is gravity times the elapsed time since StartFire, added to the
                // fixed launch speed.
                GritySpeed.y = m_gravity * (dTime += Time.fixedDeltaTime);
                this.transform.position += (m_initSpeed + GritySpeed) * Time.fixedDeltaTime;

                currentAngle.z = Mathf.Atan((m_initSpeed.y + GritySpeed.y) / m_initSpeed.x) * Mathf.Rad2Deg;
                this.transform.eulerAngles = currentAngle;
            }
        }

        void Update()
        {
            // A relaunch only follows a free fall. After a trigger hit m_bMove is false and the
            // bullet stays above -10, so it does not restart by itself.
            if (this.transform.position.y < -10f)
            {
                m_bMove = false;
                StartFire(m_info, m_direction, SoldierPos.transform.position, EnemyPos.transform.position, new PublicData.Player.SoldierType());
            }
        }
    }
}
