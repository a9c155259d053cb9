/*
 * Tests the damage roll, damage-type modifiers and kill experience on creatures built directly,
 * with no dungeon or game fixture. The two small subclasses set IsAlive, because a dead creature
 * takes no damage.
 */
using System.Linq;
using SelsaVik;
using SelsaVik.Objects;
using SelsaVik.Objects.Stats;
using Xunit;

namespace Tests.SelsaVik
{
    /// <summary>How much a hit does, and what a kill is worth.</summary>
    public class DamageTests
    {
        // Standing creatures, as a floor's Reset leaves them.
        private class LiveSlime : Slime
        {
            public LiveSlime() { IsAlive = true; }
        }

        private class Golem : Mobile
        {
            /// <summary>
            /// Marks the golem immune to ice through the protected immunity field.
            /// </summary>
            public Golem() { IsAlive = true; damageTypeImmune = (int)Damage.DamageType.Ice; }
        }

        [Fact]
        public void RollsBetweenHalfAndFullAttackPlusLuckLessDefenseAndNeverBelowZero()
        {
            var hero = new Mobile();
            var target = new Mobile();
            hero.Statistics.Level = 4;
            hero.Strength = 8;
            hero.Luck = 2;
            target.Defense = 3;
            // Attack 8 + 4 = 12 rolls 6..12, luck adds 0..2, defense takes 3.
            var rolls = Enumerable.Range(0, 2000).Select(i => Statistics.CalculateDamage(hero, hero.Strength, target)).ToList();
            // 2000 rolls make both ends of the range all but certain to appear: 6 + 0 − 3 = 3 and
            // 12 + 2 − 3 = 11.
            Assert.Equal(3, rolls.Min());
            Assert.Equal(11, rolls.Max());

            target.Defense = 12;
            // An attack value of 0 plus level 4 rolls 2 to 4, and luck brings it to at most 6;
            // minus defense 12 the result is negative, so it is clamped to 0.
            Assert.All(Enumerable.Range(0, 200), i => Assert.Equal(0, Statistics.CalculateDamage(hero, 0, target)));
        }

        [Fact]
        public void ResistanceHalvesWeaknessDoublesBothCancelAndImmunityBlocks()
        {
            var slime = new LiveSlime();
            int hp = slime.Statistics.HitPoints.Current;
            slime.TakeDamage(null, new Damage(5, Damage.DamageType.Piercing));
            // The slime resists piercing, so 5 is halved and rounded down to 2.
            Assert.Equal(hp - 2, slime.Statistics.HitPoints.Current);
            slime.TakeDamage(null, new Damage(3, Damage.DamageType.Fire));
            // Weakness to fire doubles 3 to 6.
            Assert.Equal(hp - 2 - 6, slime.Statistics.HitPoints.Current);
            slime.TakeDamage(null, new Damage(3, Damage.DamageType.Fire | Damage.DamageType.Piercing));
            // A hit carrying both fire and piercing gets both modifiers, which cancel out, so 3
            // lands as 3.
            Assert.Equal(hp - 2 - 6 - 3, slime.Statistics.HitPoints.Current);
            Assert.True(slime.IsAlive);

            var golem = new Golem();
            hp = golem.Statistics.HitPoints.Current;
            golem.TakeDamage(null, new Damage(9, Damage.DamageType.Ice | Damage.DamageType.Slashing));
            // Immunity to one of the hit's types blocks the whole hit, slashing part included.
            Assert.Equal(hp, golem.Statistics.HitPoints.Current);
            golem.TakeDamage(null, new Damage(4, Damage.DamageType.Weapon));
            Assert.Equal(hp - 4, golem.Statistics.HitPoints.Current);
        }

        [Fact]
        public void AKillIsWorthFiveTimesTheEnemysLevelSquaredOverTheHerosAtLeastOne()
        {
            var hero = new Mobile();
            var enemy = new Mobile();
            enemy.Statistics.Level = 3;
            Assert.Equal(45, hero.Statistics.GetExperienceFromEnemy(hero, enemy));
            hero.Statistics.Level = 4;
            // 5 × 9 / 4 = 11.25, truncated to 11; at level 60, 0.75 is raised to the minimum of 1.
            Assert.Equal(11, hero.Statistics.GetExperienceFromEnemy(hero, enemy));
            hero.Statistics.Level = 60;
            Assert.Equal(1, hero.Statistics.GetExperienceFromEnemy(hero, enemy));
        }
    }
}
