// The start's attack prefabs: ammo, troops, the defenses' shots and the flames of burning pieces, each built once as an asset. Art stays blank.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AttackPrefabs
{
	static GameObject Part(GameObject parent, string name, string layer = null)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.layer = layer != null ? LayerMask.NameToLayer(layer) : parent.layer;
		return go;
	}

	static T Box<T>(GameObject go, float width, float height, float y = 0) where T : BoxCollider2D
	{
		T box = go.AddComponent<T>();
		box.size = new Vector2(width, height);
		box.offset = new Vector2(0, y);
		return box;
	}

	static ParticleSystem Particles(GameObject parent, string name, float speed = 5)
	{
		ParticleSystem ps = Part(parent, name).AddComponent<ParticleSystem>();
		ps.startSpeed = speed;
		return ps;
	}

	/// <summary>The prefab that the attack inventory spawns for an ammo type.</summary>
	public static GameObject Ammo(AerialLauncher.AmmoType type)
	{
		switch (type)
		{
			case AerialLauncher.AmmoType.AMMO_STONE:
			case AerialLauncher.AmmoType.AMMO_FIRE_BALL:
				return Prefabs.Get(type.ToString(), go => Ball(go, type));
			case AerialLauncher.AmmoType.WHELP:
				return Flier(type, SoldierBaseController.SoldierType.WHELP, FlyingSoldierController.AttackType.DirectDamage, FlyingSoldierController.ParticleMode.Projectile);
			case AerialLauncher.AmmoType.FIRE_DRAGON:
				return Flier(type, SoldierBaseController.SoldierType.FIRE_DRAGON, FlyingSoldierController.AttackType.Ignite, FlyingSoldierController.ParticleMode.Vomit);
			case AerialLauncher.AmmoType.ICE_DRAGON:
				return Flier(type, SoldierBaseController.SoldierType.ICE_DRAGON, FlyingSoldierController.AttackType.Freeze, FlyingSoldierController.ParticleMode.Vomit);
			case AerialLauncher.AmmoType.BOLT_DRAGON:
				return Flier(type, SoldierBaseController.SoldierType.BOLT_DRAGON, FlyingSoldierController.AttackType.DirectDamage, FlyingSoldierController.ParticleMode.Projectile);
			default:
				// Ground troops and the big dragon come down on a parachute and land as the soldier.
				return Prefabs.Get("Para" + type, go => Para(go, type, Soldier((SoldierBaseController.SoldierType)Enum.Parse(typeof(SoldierBaseController.SoldierType), type.ToString()))));
		}
	}

	static void Ball(GameObject go, AerialLauncher.AmmoType type)
	{
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<CircleCollider2D>().radius = 0.6f;
		Projectile projectile = go.AddComponent<Projectile>();
		projectile.type = type;
		projectile.targetTags = new List<Target.TargetTag> { Target.TargetTag.Projectile };
		projectile.hitSoundKey = type == AerialLauncher.AmmoType.AMMO_STONE ? "stone.hit" : "fireball.hit";
		projectile.hitParticle = Particles(go, "Hit");
		go.AddComponent<RecordableObject>();
		if (type == AerialLauncher.AmmoType.AMMO_FIRE_BALL)
			go.AddComponent<IgnitingAmmo>().hitEffect = Effect("FireHit", 2);
	}

	static void Para(GameObject go, AerialLauncher.AmmoType type, GameObject soldier)
	{
		Rigidbody2D body = go.AddComponent<Rigidbody2D>();
		body.drag = 2;
		go.AddComponent<CircleCollider2D>().isTrigger = true;
		ParaAmmo para = go.AddComponent<ParaAmmo>();
		para.type = type;
		para.targetTags = new List<Target.TargetTag> { Target.TargetTag.Projectile };
		para.hitSoundKey = string.Empty;
		para.soldierPrefab = soldier;
		go.AddComponent<RecordableObject>();
	}

	/// <summary>The soldier a parachute lands: walkers with feet, middle and head colliders, or the swooping dragon.</summary>
	static GameObject Soldier(SoldierBaseController.SoldierType type)
	{
		return Prefabs.Get(type.ToString(), go =>
		{
			go.layer = LayerMask.NameToLayer("Soldier");
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			GameObject graphic = Part(go, "Graphic");
			graphic.AddComponent<Animator>();
			SoldierBaseController controller;
			if (type == SoldierBaseController.SoldierType.DRAGON)
			{
				body.gravityScale = 0;
				Box<BoxCollider2D>(Part(go, "Body"), 3, 1.5f);
				DragonController dragon = go.AddComponent<DragonController>();
				dragon.graphics = graphic;
				controller = dragon;
			}
			else
			{
				// Strong drag holds the walk near movementSpeed, which the controller adds every step.
				body.drag = 50;
				body.gravityScale = 10;
				graphic.AddComponent<SoldierAnimator>();
				WalkingSoldierController walker;
				if (type == SoldierBaseController.SoldierType.WIZARD)
				{
					WizardController wizard = go.AddComponent<WizardController>();
					wizard.projectile = WizardProjectilePrefab();
					walker = wizard;
				}
				else
				{
					walker = go.AddComponent<WarriorController>();
				}
				float size = type == SoldierBaseController.SoldierType.YETI ? 1.5f : 1;
				// The soldier stands 0.2 above its feet, so its line of attack crosses a room's lowest part.
				walker.footCollider = Part(go, "Feet", "SoldierFeet");
				Box<BoxCollider2D>(walker.footCollider, 0.6f * size, 0.3f, -0.05f);
				walker.midCollider = Part(go, "Mid");
				Box<BoxCollider2D>(walker.midCollider, 0.8f * size, 0.9f * size, 0.15f + 0.45f * size);
				walker.headCollider = Part(go, "Head");
				Box<BoxCollider2D>(walker.headCollider, 0.6f * size, 0.4f * size, 0.15f + 1.1f * size);
				walker.graphic = graphic;
				controller = walker;
			}
			controller.type = type;
			controller.visionRange = 100;
			controller.attackableRect = new Rect(-0.5f, -0.2f, 1, 1.6f);
		});
	}

	static GameObject Flier(AerialLauncher.AmmoType ammo, SoldierBaseController.SoldierType type, FlyingSoldierController.AttackType attack, FlyingSoldierController.ParticleMode mode)
	{
		return Prefabs.Get(ammo.ToString(), go =>
		{
			go.layer = LayerMask.NameToLayer("Soldier");
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			body.gravityScale = 0;
			body.drag = 0.5f;
			float size = type == SoldierBaseController.SoldierType.WHELP ? 1 : 2.5f;
			go.AddComponent<CircleCollider2D>().radius = 0.5f * size;
			GameObject model = Part(go, "Model");
			FlyingSoldierController flier = go.AddComponent<FlyingSoldierController>();
			flier.type = type;
			flier.modelTransform = model.transform;
			flier.modelAnimator = model.AddComponent<Animator>();
			flier.projectile = Particles(model, "Breath", 24);
			flier.attackDelay = 0.3f;
			flier.attackType = attack;
			flier.particleMode = mode;
			flier.damageRadius = 3;
			flier.visionRange = 100;
			flier.attackSoundKey = "dragon.attack";
			flier.hitSoundKey = "dragon.hit";
			flier.attackableRect = new Rect(-size / 2, -size / 2, size, size);
			go.AddComponent<RecordableObject>();
		});
	}

	static GameObject WizardProjectilePrefab()
	{
		return Prefabs.Get("WizardProjectile", go => go.AddComponent<WizardProjectile>().hitEffectTemplate = Effect("WizardHit", 1));
	}

	/// <summary>What a defense room fires in projectile mode (FireBall, IceBall), else null: the others fire particles.</summary>
	public static GameObject DefenseProjectile(BuildingPiece.BuildingType type)
	{
		if (type == BuildingPiece.BuildingType.FIRE_DEF)
		{
			return Prefabs.Get("FireBall", go =>
			{
				FireBall ball = go.AddComponent<FireBall>();
				ball.hitEffectTemplate = Effect("FireBallHit", 1);
				ball.effectType = EffectManager.EffectType.FireballExplosion;
			});
		}
		if (type == BuildingPiece.BuildingType.ICE_DEF)
			return Prefabs.Get("IceBall", go => go.AddComponent<IceBall>().hitEffectTemplate = Effect("IceBallHit", 1));
		return null;
	}

	/// <summary>
	/// Arms a defense room: fire and ice rooms shoot balls, the others a particle whose flight times the hit; the turret turns
	/// its firing point at the aim.
	/// </summary>
	public static void Arm(ShootingDefense defense, BuildingPiece.BuildingType type)
	{
		defense.projectilePrefab = DefenseProjectile(type);
		defense.fireMode = defense.projectilePrefab != null ? ShootingDefense.FireMode.Projectile : ShootingDefense.FireMode.ParticleSystem;
		defense.projectileParticle = Particles(defense.launchTransform.gameObject, "Shot", 24);
		defense.attackDelay = 0.2f;
		TurretAnimator turret = defense.gameObject.AddComponent<TurretAnimator>();
		turret.shootingDefense = defense;
		turret.firingTransform = defense.projectileParticle.transform;
	}

	/// <summary>The flames a Burnable piece carries while it burns.</summary>
	public static GameObject BurningEffect()
	{
		return Prefabs.Get("Burning", go => Particles(go, "Flames"));
	}

	/// <summary>A one-off effect that removes itself after its lifetime.</summary>
	static GameObject Effect(string name, float lifetime)
	{
		return Prefabs.Get(name, go =>
		{
			Particles(go, "Particles");
			go.AddComponent<Lifetime>().lifetime = lifetime;
		});
	}
}
