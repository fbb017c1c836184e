/*
 * Holds a named medication dosage option with an identifier and a sort position.
 */
namespace Evsavik.Dtos
{
    public class MedicationDosage
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int OrderNumber { get; set; }
    }
}
