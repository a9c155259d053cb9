/*
 * Game component that owns the RecipeBook and WorkBench and registers itself as a game service. It
 * passes Update and FlushStorage on to both, and reports loaded only when both do.
 */
using MiveNix.Core;
using MiveNix.Util;

namespace Taptitude.Crafting
{
    public class CraftingService : GameEngineComponent
    {
        public CraftingService(TaptitudeGame game)
            : base(game)
        {
            TaptitudeGame = game;

            // Registration comes before the book and bench are built, so the service is already
            // registered while their constructors run.
            TaptitudeGame.Services.AddService(typeof(CraftingService), this);

            RecipeBook = new RecipeBook(TaptitudeGame);
            WorkBench = new WorkBench(TaptitudeGame);
        }

        public void FlushStorage()
        {
            RecipeBook.FlushStorage();
            WorkBench.FlushStorage();
        }

        public override void Update(GameEngineTime gameTime)
        {
            base.Update(gameTime);

            RecipeBook.Update(gameTime);
            WorkBench.Update(gameTime);
        }

        public bool IsLoaded
        {
            get { return RecipeBook.IsLoaded && WorkBench.IsLoaded; }
        }

        public TaptitudeGame TaptitudeGame { get; private set; }

        public RecipeBook RecipeBook { get; protected set; }
        public WorkBench WorkBench { get; protected set; }
    }
}
