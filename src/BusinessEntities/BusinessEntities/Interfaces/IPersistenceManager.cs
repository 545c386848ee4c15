namespace PrireNor.PM.BusinessEntities.Interfaces
{
    /// <summary>
    /// Saves and opens projects
    /// </summary>
    public interface IPersistenceManager
    {
        void Persist(Project project);

        Project Load(Project project);
    }
}
