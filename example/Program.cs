// Plays the loader's part (Load) and the game's part (one Mother's birth, on the host) through the stand-ins.
using System;
using Enemies;
using GTFO.API;
using MotherBirthFix;
using SNetwork;
using UnityEngine;

new Plugin().Load();

SNet.IsMaster = true;
EnemyAgent mother = EnemyAgent.MakeMother();
EnemyLocomotion loco = mother.Locomotion;
Animator animator = loco.m_animator;

// Sets the clock, plays the step, then prints her state and what the animator was last told.
void Step(float time, string step, Action play)
{
    Time.time = time;
    play();
    string crossfade = animator.LastState == EnemyLocomotion.s_hashGiveBirth ? $"give birth, blend {animator.LastBlendTime} s" : "none";
    Console.WriteLine($"{time,4} s {step}: {loco.CurrentStateEnum}; root motion {animator.applyRootMotion}, crossfade {crossfade}");
}

Step(10f, "birth started", () => loco.BirtherGiveBirth.DoStartGiveBirth(mother.Birthing));
Step(10.5f, "staggered while giving birth", () => loco.ChangeState(ES_StateEnum.Stagger));
Step(11f, "stagger over, moving off", () => loco.ChangeState(ES_StateEnum.PathMove));
Step(11.5f, "staggered while births are coming", () => loco.ChangeState(ES_StateEnum.Stagger));
Step(12f, "births over, moving off", () => { mother.Birthing.BirthsComing = false; loco.ChangeState(ES_StateEnum.PathMove); });
Step(12.5f, "staggered after the births", () => loco.ChangeState(ES_StateEnum.Stagger));
Step(13f, "level cleaned up", LevelAPI.CleanupLevel);
