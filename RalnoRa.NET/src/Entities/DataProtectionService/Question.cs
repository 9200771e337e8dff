/*
 * Describes one question asked in a batch of a database, with a text and an integer of bits for
 * its possible answers.
 */
namespace RalnoRa.Entities.DataProtectionService
{
    public class Question
    {
        public string DatabaseID { get; set; }
        public string BatchID { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Bits associados às Respostas possíveis
        /// </summary>
        public int QuestionBits { get; set; }
        public Question()
        {
        }
    }
}
