using Game.Core.Balance;

namespace Game.Resource
{
    /// <summary>
    /// Основной класс используемый для работы с информацией о ресурсе
    /// </summary>
    public abstract class AbstractFullInfo
    {
        /// <summary>
        /// Идентификатор типа ресурса
        /// </summary>
        public string TypeId { get; protected set; }
        
        /// <summary>
        /// Уровень ресурса
        /// </summary>
        public int Level { get; protected set; }

        /// <summary>
        /// Ранг ресурса
        /// </summary>
        public int Rank { get; protected set; }

        /// <summary>
        /// Полный идентификатор ресурса
        /// </summary>
        public string FullTypeId
        {
            // Built from TypeId, Level and Rank each time it is read, so it follows changes to any
            // of them.
            get { return FullClassId(TypeId, Level, Rank); }
        }

        public abstract string Id { get; }

        public abstract string Name { get; }

        public static string FullClassId(string typeId, int level, int rank)
        {
            return ServerBalanceService.ConstructComplexId(typeId, level, rank);
        }

        public static string FullSkinId(string typeId, string skinId)
        {
            // Example: typeId "mech" and skinId "red" give "mech_red".
            return string.Format("{0}_{1}", typeId, skinId);
        }
    }
}
