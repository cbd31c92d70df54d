// Stand-in for the game: a Mother's state machine, her birthing ability and the network's host flag.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace SNetwork
{
    public static class SNet
    {
        public static bool IsMaster;
    }
}

namespace Enemies
{
    public enum ES_StateEnum { PathMove, Stagger, GiveBirth, Despawn }

    public class EnemyMovementData
    {
        public float BlendIntoAttackAnim = 0.15f;
    }

    public class EAB_Birthing
    {
        // Set to false by the game when the last birth is out.
        public bool BirthsComing = true;

        public bool IsBirthing() => BirthsComing;
    }

    public class EnemyAgent
    {
        public EnemyMovementData EnemyMovementData = new();
        public EnemyLocomotion Locomotion;
        public EAB_Birthing Birthing = new();

        public static EnemyAgent MakeMother()
        {
            EnemyAgent agent = new();
            agent.Locomotion = new() { m_animator = new() };
            agent.Locomotion.BirtherGiveBirth = new() { m_locomotion = agent.Locomotion, m_enemyAgent = agent };
            return agent;
        }
    }

    public class EnemyLocomotion
    {
        public static int s_hashGiveBirth = 1;

        public Animator m_animator;
        public ES_BirtherGiveBirth BirtherGiveBirth;
        public ES_StateEnum CurrentStateEnum;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeState(ES_StateEnum state)
        {
            CurrentStateEnum = state;
            if (state == ES_StateEnum.GiveBirth) BirtherGiveBirth.Enter();
        }
    }

    public class ES_BirtherGiveBirth
    {
        private static nint s_nextPointer;

        public readonly nint Pointer = ++s_nextPointer;
        public EAB_Birthing m_triggeringAbility;
        public EnemyLocomotion m_locomotion;
        public EnemyAgent m_enemyAgent;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoStartGiveBirth(EAB_Birthing ability)
        {
            m_triggeringAbility = ability;
            m_locomotion.ChangeState(ES_StateEnum.GiveBirth);
        }

        // The game's own Enter plays no animation of its own here.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enter() { }
    }
}
