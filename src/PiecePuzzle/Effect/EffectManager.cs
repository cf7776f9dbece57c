/*
 * Plays pooled particle effects by EffectType. PreInit builds one ObjectPool per prefab and must
 * run before any effect is fired. FireNormalParticle takes a particle from the pool for that type,
 * places and plays it, and a coroutine returns it to the same pool after EffectLifeTime seconds.
 */
using System.Collections;
using PiecePuzzle.Base;
using UnityEngine;
using RenneVio.Patterns;

namespace PiecePuzzle.Effect
{
    /// <summary>
    /// 파티클 이펙트 관리 (EffectType 별 풀)
    /// </summary>
    public class EffectManager : Singleton<EffectManager>, IPreInit
    {
        // EffectType 순서대로
        [SerializeField] private ParticleSystem[] _normalParticlePrefabs = null;
        [SerializeField] private Transform _effectRoot = null;

        private const float EffectLifeTime = 1f;

        private ObjectPool<ParticleSystem>[] _normalParticlePools;

        public void PreInit()
        {
            // Array slot i holds the pool for prefab i, and EffectType value i names it.
            _normalParticlePools = new ObjectPool<ParticleSystem>[_normalParticlePrefabs.Length];
            for (int i = 0; i < _normalParticlePrefabs.Length; i++)
            {
                _normalParticlePools[i] = new ObjectPool<ParticleSystem>(_normalParticlePrefabs[i], ((EffectType)i).ToString(), _effectRoot, 4, 4);
            }
        }

        public void FireNormalParticle(EffectType effectType, Vector2 pos)
        {
            // The enum value is used as the array index, so an EffectType past the prefab count
            // throws.
            var pool = _normalParticlePools[(int)effectType];
            var ps = pool.Pop();
            ps.transform.position = pos;
            ps.Play();
            // The coroutine runs on this component, so it must stay active for the particle to be
            // returned.
            StartCoroutine(PushParticleRoutine(pool, ps));
        }

        private IEnumerator PushParticleRoutine(ObjectPool<ParticleSystem> pool, ParticleSystem ps)
        {
            // Every effect is assumed to finish within this fixed time; longer particles are cut
            // off by Stop.
            yield return new WaitForSeconds(EffectLifeTime);
            ps.Stop();
            pool.Push(ps);
        }
    }
}
