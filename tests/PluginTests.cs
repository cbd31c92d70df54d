using System;
using Enemies;
using GTFO.API;
using SNetwork;
using UnityEngine;
using Xunit;

namespace MotherBirthFix.Tests
{
    // One class, so that no two tests change the shared game state at once.
    public class PluginTests
    {
        // The loader loads the plug-in once; its Harmony patches hold for the whole process.
        static PluginTests() => new Plugin().Load();

        // A Mother on the host, with both settings on, whose birth started at 10 s.
        private static EnemyAgent Started()
        {
            SNet.IsMaster = Plugin.Enabled.Value = Plugin.ReplayAnimation.Value = true;
            EnemyAgent mother = EnemyAgent.MakeMother();
            Time.time = 10f;
            mother.Locomotion.BirtherGiveBirth.DoStartGiveBirth(mother.Birthing);
            return mother;
        }

        // Starts a birth, moves her off, lets the game do its part, then changes her state at 11.2 s.
        private static EnemyAgent Changed(Action<EnemyAgent> game = null, ES_StateEnum to = ES_StateEnum.Stagger)
        {
            EnemyAgent mother = Started();
            mother.Locomotion.ChangeState(ES_StateEnum.PathMove);
            game?.Invoke(mother);
            Time.time = 11.2f;
            mother.Locomotion.ChangeState(to);
            return mother;
        }

        // Starts a birth, then enters give birth again at 10.4 s, after a level cleanup or not.
        private static Animator EnteredEarly(bool cleanup)
        {
            EnemyAgent mother = Started();
            if (cleanup) LevelAPI.CleanupLevel();
            Time.time = 10.4f;
            mother.Locomotion.BirtherGiveBirth.Enter();
            return mother.Locomotion.m_animator;
        }

        [Fact]
        public void StaggerWhileBirthingGoesBackToGiveBirth()
        {
            Assert.Equal(ES_StateEnum.GiveBirth, Changed().Locomotion.CurrentStateEnum);
        }

        [Fact]
        public void GoingBackReplaysTheGiveBirthAnimation()
        {
            EnemyAgent mother = Changed();
            Animator animator = mother.Locomotion.m_animator;
            Assert.True(animator.applyRootMotion);
            Assert.Equal(EnemyLocomotion.s_hashGiveBirth, animator.LastState);
            Assert.Equal(mother.EnemyMovementData.BlendIntoAttackAnim, animator.LastBlendTime);
        }

        [Fact]
        public void NewlyStartedBirthKeepsTheGameAnimation()
        {
            Assert.Equal(0, EnteredEarly(false).LastState);
        }

        [Fact]
        public void AfterLevelCleanupAnEarlyEnterIsAReturn()
        {
            Assert.Equal(EnemyLocomotion.s_hashGiveBirth, EnteredEarly(true).LastState);
        }

        [Fact]
        public void StaggerStaysAStagger()
        {
            Assert.All(new Action<EnemyAgent>[]
            {
                m => SNet.IsMaster = false,
                m => Plugin.Enabled.Value = false,
                m => m.Locomotion.ChangeState(ES_StateEnum.GiveBirth),
                m => m.Locomotion.ChangeState(ES_StateEnum.Despawn),
                // As if no birth was ever started.
                m => m.Locomotion.BirtherGiveBirth.m_triggeringAbility = null,
                m => m.Birthing.BirthsComing = false,
            }, game => Assert.Equal(ES_StateEnum.Stagger, Changed(game).Locomotion.CurrentStateEnum));
            // A change to any other state is never touched.
            Assert.Equal(ES_StateEnum.Despawn, Changed(to: ES_StateEnum.Despawn).Locomotion.CurrentStateEnum);
        }

        [Fact]
        public void ReplayOffStillGoesBackWithoutReplay()
        {
            EnemyAgent mother = Changed(m => Plugin.ReplayAnimation.Value = false);
            Assert.Equal(ES_StateEnum.GiveBirth, mother.Locomotion.CurrentStateEnum);
            Assert.Equal(0, mother.Locomotion.m_animator.LastState);
        }
    }
}
