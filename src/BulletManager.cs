/*
 * Hands out bullets from one object pool per prefab name, with separate dictionaries for player
 * and companion bullets, all parented under one transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletManager : SingletonMonoBehaviour<BulletManager> {

    [SerializeField]
    Transform bulletParentTransform;

    Dictionary<string, SimpleObjectPool<Bullet>> bulletPoolDictionary = new Dictionary<string, SimpleObjectPool<Bullet>>();
    Dictionary<string, SimpleObjectPool<CompanionBullet>> companionBulletPoolDictionary = new Dictionary<string, SimpleObjectPool<CompanionBullet>>();

    /// <summary>
    /// 弾を生成する
    /// </summary>
    public Bullet CreateBullet(Bullet prefab, Vector3 position) {
        // Pools are created on the first request for a name, so two different prefabs that share a
        // name share one pool.
        SimpleObjectPool<Bullet> bulletPool;
        var key = prefab.name;

        if (bulletPoolDictionary.ContainsKey(key)) {
            bulletPool = bulletPoolDictionary[key];
        } else {
            bulletPool = new SimpleObjectPool<Bullet>(prefab, bulletParentTransform);
            bulletPoolDictionary.Add(key, bulletPool);
        }

        var bullet = bulletPool.Rent();
        bullet.transform.position = position;
        // The callback captures this pool and instance, so the bullet returns to the pool it came
        // from; it is set again on every rent.
        bullet.SetReturnCallback(() => {
            bulletPool.Return(bullet);
        });
        return bullet;
    }

    /// <summary>
    /// 弾を生成する
    /// </summary>
    public CompanionBullet CreateCompanionBullet(CompanionBullet prefab, Vector3 position) {
        // Works like CreateBullet, but companion pools live in their own dictionary, so a
        // companion prefab and a player prefab with the same name never collide.
        SimpleObjectPool<CompanionBullet> bulletPool;
        var key = prefab.name;

        if (companionBulletPoolDictionary.ContainsKey(key)) {
            bulletPool = companionBulletPoolDictionary[key];
        } else {
            bulletPool = new SimpleObjectPool<CompanionBullet>(prefab, bulletParentTransform);
            companionBulletPoolDictionary.Add(key, bulletPool);
        }

        var bullet = bulletPool.Rent();
        bullet.transform.position = position;
        bullet.SetReturnCallback(() => {
            bulletPool.Return(bullet);
        });

        return bullet;
    }
}
