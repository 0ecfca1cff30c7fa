namespace BLEcommerce.PetitionTrazability
{
    // ISetting y Setting.svc.cs importan este espacio de nombres sin usar ninguno de sus tipos.
    public static class PetitionTrazabilityNamespace
    {
    }
}
