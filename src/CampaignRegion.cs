/// <summary>
/// Campaign regions numbered 0 to 20 in declaration order, so inserting or reordering a member
/// changes the numbers of the members after it.
/// </summary>
public enum CampaignRegion
{
    Pit_of_Horrors,
    Halls_of_the_Underking,
    The_Labyrinths,
    Bloodfire_Peaks,
    Cinderlands,
    Caldera,
    Deepwood,
    Fey_Queen,
    Wildwood,
    Festermire,
    Death_Hold,
    Dreadmarshes,
    Krakens_Reach,
    Tritonia,
    Shimmer_Reef,
    The_Floating_Isles,
    Nimbulus,
    Aeromage_Academy,
    Gargantua,
    Paradise_Lake,
    Temple_of_the_Snake_God
};
