/*
 * Checks that Document's == and != operators compare by ID and handle null on either side: equal
 * IDs match, different IDs differ, and a null Document equals only null.
 */
using MIBERA.Workflow.WorkflowDocument;
using Xunit;

namespace MIBERA.Tests
{
    public class DocumentTests
    {
        [Fact]
        public void DocumentsAreEqualByID()
        {
            Document a = new Document { ID = 5 }, same = new Document { ID = 5 }, other = new Document { ID = 6 };
            Document none = null;
            Assert.True(a == same);
            Assert.False(a != same);
            Assert.False(a == other);
            Assert.True(a != other);
            Assert.False(a == none);
            Assert.True(none != a);
            Assert.True(none == null);
            Assert.False(none != null);
        }
    }
}
