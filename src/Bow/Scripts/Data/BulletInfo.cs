/*
 * Builds a runtime bullet description from a table row, turning its integer fields into floats:
 * size and fire position are divided by 100, fly time and show delay by 1000.
 */
using System;
using Bow.Data;
using Bow.Data.Table;
using UnityEngine;

namespace Bow.Scripts.Data
{
	public class BulletInfo
	{
		public BulletInfo(Bow.Data.Table.Bullet bullet)
		{
			this.ID = bullet.ID;
			this.BulletName = bullet.BulletName;
			this.BulletSize = (float)bullet.BulletSize / 100f;
			this.Gravity = bullet.Gravity;
			this.PowModules = bullet.PowModules;
			this.FireAngle = bullet.FireAngle;
			this.FlyTime = (float)bullet.FlyTime / 1000f;
			this.ShowDelay = (float)bullet.ShowDelay / 1000f;
			this.BeAttackEffect = bullet.BeAttackEffect;
			// FirePos is a comma-separated x,y,z string, so "50,120,0" becomes (0.5, 1.2, 0). Camp
			// is not set here.
			string[] parts = bullet.FirePos.Split(new char[]
			{
				','
			});
			this.FirePos = new Vector3(float.Parse(parts[0]) / 100f, float.Parse(parts[1]) / 100f, float.Parse(parts[2]) / 100f);
		}

		public int ID;

		public Vector3 FirePos;

		public float BulletSize;

		public int Gravity;

		public float PowModules;

		public int FireAngle;

		public float FlyTime;

		public string BulletName;

		public float ShowDelay;

		public string BeAttackEffect;

		public BattleCamp Camp;
	}
}
