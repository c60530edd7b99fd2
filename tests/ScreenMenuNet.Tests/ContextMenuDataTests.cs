using Xunit;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace ScreenMenuNet.Tests
{
    public class ContextMenuDataTests
    {
        private static readonly Database Db = Application.DocumentManager.MdiActiveDocument.Database;

        private static ObjectId Entity(params TypedValue[] values)
        {
            return Db.AddEntity(new Point3d(1000, 1000, 0), values);
        }

        [Fact]
        public void FiltersChooseByThePickedEntitysValues()
        {
            var menu = new ContextMenuData() { Id = "WALLS" };
            // A code that is no number is skipped, and the next token is taken as the code.
            menu.SetFilers(new[] { "x", "0", "LINE, ARC", "8", "WALL" });
            Assert.Equal(2, menu.Filers.Count);

            // Patterns are not anchored: LINE matches POLYLINE.
            Assert.True(menu.Match(Entity(new TypedValue(0, "POLYLINE"), new TypedValue(8, "WALL"))));
            Assert.True(menu.Match(Entity(new TypedValue(0, "ARC"), new TypedValue(8, "WALL_2"))));
            // Every code must pass.
            Assert.False(menu.Match(Entity(new TypedValue(0, "CIRCLE"), new TypedValue(8, "WALL"))));
            // An entity without a filtered code does not match.
            Assert.False(menu.Match(Entity(new TypedValue(0, "LINE"))));
        }

        [Fact]
        public void WithNothingPickedModelAndPaperChooseByTheCurrentSpace()
        {
            var model = new ContextMenuData() { Id = "MODEL" };
            var paper = new ContextMenuData() { Id = "paper" };
            model.SetFilers(new[] { "0", "LINE" });
            try
            {
                Assert.True(model.Match(ObjectId.Null));
                Assert.False(paper.Match(ObjectId.Null));

                Db.CurrentSpaceId = Db.PaperSpaceId;
                Assert.False(model.Match(ObjectId.Null));
                Assert.True(paper.Match(ObjectId.Null));
            }
            finally
            {
                Db.CurrentSpaceId = Db.ModelSpaceId;
            }
        }
    }
}
