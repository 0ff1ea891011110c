/*
 * Checks FAQ handling through the FAQs and Subscribes pages of the control panel, and the
 * subscriber list, reading results back from the FAQs, Notifications and Subscribe tables.
 * Questions are created through the Add forms or inserted directly with SQL, then listed,
 * searched, toggled, edited and answered. Answering a question that belongs to an author must also
 * store a notification and send a push.
 */
using Xunit;

namespace CP.Tests
{
    public class FaqTests
    {
        [Fact]
        public void FaqsAreAddedListedAndToggled()
        {
            var site = Site.SignedIn();
            var question = Site.Unique("Why ");
            Assert.Equal("s: Data Saved Successfully", Site.Msg(site.Post("/CP/FAQs/Index", "/CP/FAQs/Add", "ques", question, "ans", "Because")));
            var id = Site.Sql("SELECT id FROM FAQs WHERE question = @p0", question);
            // A question added through the form starts inactive and private, and the CASE
            // expressions turn the stored flags into True/False text.
            Assert.Equal("False False", Site.Sql("SELECT (CASE active WHEN 1 THEN 'True' ELSE 'False' END) || ' ' || (CASE is_public WHEN 1 THEN 'True' ELSE 'False' END) FROM FAQs WHERE id = @p0", id));
            // Substring(4) drops the four-character prefix "Why ", so the search uses only the
            // unique part.
            Assert.Contains(question, site.Get("/CP/FAQs/Index?q=" + question.Substring(4)));
            site.Post("/CP/FAQs/Index", "/CP/FAQs/Active/" + id);
            Assert.Equal(true, Site.Sql("SELECT active FROM FAQs WHERE id = @p0", id));
            site.Post("/CP/FAQs/Index", "/CP/FAQs/Public/" + id);
            // Public sets is_public and leaves active as the previous call set it, giving 1 1.
            Assert.Equal("1 1", Site.Sql("SELECT is_public || ' ' || active FROM FAQs WHERE id = @p0", id));
            Assert.Equal("e: Error Link", Site.Msg(site.Post("/CP/FAQs/Index", "/CP/FAQs/Active")));
        }

        [Fact]
        public void AnsweringAnAuthorsQuestionNotifiesThem()
        {
            var isbn = Site.Unique("97810");
            var author = Site.Author("Asking Author", isbn);
            // The question is inserted as asked by the author, inactive and private, and
            // last_insert_rowid() gives its id.
            var id = Site.Sql("INSERT INTO FAQs (question, auther_id, active, is_public) VALUES ('May I?', @p0, 0, 0); SELECT last_insert_rowid();", author);
            var site = Site.SignedIn();
            Assert.Contains("May I?", site.Get("/CP/FAQs/Edit/" + id));
            var answer = Site.Unique("Yes ");
            // is_public1=on is the checkbox value, and answering must make the question both
            // active and public.
            Assert.Equal("s: Data Saved Successfully", Site.Msg(site.Post("/CP/FAQs/Edit/" + id, "/CP/FAQs/Edit", "id", id.ToString(), "question", "May I?", "answer", answer, "is_public1", "on")));
            Assert.Equal("1 1", Site.Sql("SELECT active || ' ' || is_public FROM FAQs WHERE id = @p0", id));
            // Exactly one ask notification must carry the answer text, and the same text must
            // appear among the recorded pushes.
            Assert.Equal(1, Site.Count("SELECT count(*) FROM Notifications WHERE auther_id = @p0 AND action = 'ask' AND message = @p1", author, answer));
            Assert.Contains(answer, Site.Pushes);
        }

        [Fact]
        public void SubscribesPagesEditAddAndToggleFaqs()
        {
            var site = Site.SignedIn();
            var question = Site.Unique("How ");
            // The Subscribes actions here work on the FAQs table, as the reads below show.
            site.Post("/CP/FAQs/Index", "/CP/Subscribes/Add", "ques", question, "ans", "So");
            var id = Site.Sql("SELECT id FROM FAQs WHERE question = @p0", question);
            Assert.Contains(question, site.Get("/CP/Subscribes/Edit/" + id));
            site.Post("/CP/Subscribes/Edit/" + id, "/CP/Subscribes/Edit", "id", id.ToString(), "question", question, "answer", "Changed");
            Assert.Equal("Changed", Site.Sql("SELECT answer FROM FAQs WHERE id = @p0", id));
            site.Post("/CP/FAQs/Index", "/CP/Subscribes/Active/" + id);
            Assert.Equal(true, Site.Sql("SELECT active FROM FAQs WHERE id = @p0", id));
        }

        [Fact]
        public void SubscribersAreListedAndSoftDeleted()
        {
            var email = Site.Unique("sub") + "@reader.example";
            var id = Site.Sql("INSERT INTO Subscribe (email, date, is_delete) VALUES (@p0, '2025-02-02 10:00:00', 0); SELECT last_insert_rowid();", email);
            var site = Site.SignedIn();
            Assert.Contains(email, site.Get("/CP/Subscribes/Index"));
            Assert.Equal("s: Deleted Successfully", Site.Msg(site.Post("/CP/Subscribes/Index", "/CP/Subscribes/Delete/" + id)));
            // Delete hides the subscriber from the list, and an unknown id gives the link error.
            Assert.DoesNotContain(email, site.Get("/CP/Subscribes/Index"));
            Assert.Equal("e: Error Link", Site.Msg(site.Post("/CP/Subscribes/Index", "/CP/Subscribes/Delete/999999")));
        }
    }
}
