namespace SelsaVik.Objects.Stats
{
    /// <summary>
    /// Turn energy. Each round a creature without enough energy gains its Speed; one with enough
    /// acts and spends the cost of an action. A faster creature therefore acts more often: Speed 6
    /// acts three times for every two of Speed 4.
    /// </summary>
    public class Energy
    {
        /// <summary>
        /// Energy one action costs, and the amount needed to act.
        /// </summary>
        public const int ActionCost = 12;

        private ISpeed owner;
        private int points;

        public Energy(ISpeed owner)
        {
            this.owner = owner;
        }

        public bool HasEnergy { get { return points >= ActionCost; } }

        public void Spend()
        {
            points -= ActionCost;
        }

        /// <summary>
        /// A creature gains at least 1 a round, so a Speed of 0 still gets its turn.
        /// </summary>
        public void Gain()
        {
            points += System.Math.Max(1, owner.Speed);
        }

        /// <summary>
        /// Starts anywhere short of a full action, so creatures on a floor do not all act in step.
        /// </summary>
        public void Randomize()
        {
            points = Rng.Random.Next(ActionCost);
        }
    }
}
