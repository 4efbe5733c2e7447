/*
 * Holds one Adverse record as private fields behind pass-through properties with no checks. A new
 * instance has both ids at 0, Juridical_person false and every string null.
 */
namespace MelleRex.Models.ZFlow
{
    public class Adverse
    {
        private int entity_id;
        private int id;
        private string doc;
        private string name;
        private string email;
        private bool juridical_person;

        public int Entity_id { get => entity_id; set => entity_id = value; }
        public int Id { get => id; set => id = value; }
        public string Doc { get => doc; set => doc = value; }
        public string Name { get => name; set => name = value; }
        public string Email { get => email; set => email = value; }
        public bool Juridical_person { get => juridical_person; set => juridical_person = value; }
    }
}
