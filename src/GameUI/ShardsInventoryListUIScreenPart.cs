using UnityEngine;
using UnityEngine.UI;
using Game.Core;
using Game.Shards;
using System.Linq;

namespace GameUI
{

    public class ShardsInventoryListUIScreenPart : BaseUIScreenPart
    {

        [SerializeField] VerticalLayoutGroup _container;

        private const string InventoryItemPrefabPath = "UI/Shards/ShardInventoryListElement";

        /// <summary>
        /// The list is rebuilt every time the screen is shown, so the counts shown are current.
        /// </summary>
        public override void OnScreenShowed()
        {
            base.OnScreenShowed();
            FillInventory();
        }

        private void FillInventory()
        {
            // Old rows are destroyed first so rows don't pile up across shows.
            _container.transform.DestroyAllChilds();

            var prefab = Resources.Load(InventoryItemPrefabPath) as GameObject;
            var shardsEntitiesMapList = PlayerContext.ShardsService.ShardsEntitiesMap;
            // Shard groups are sorted by how many of that shard the wallet holds, most first. Each
            // entity in a group gets its own row.
            var orderedList = shardsEntitiesMapList.OrderByDescending(x => MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(x.ShardId))).ToList();
      
            foreach (var shardEntityMap in orderedList)
            {
                foreach (var item in shardEntityMap.Entities)
                {
                    var instance = Object.Instantiate(prefab, _container.transform);
                    // Scale is forced to one so the layout group positions rows at their true
                    // size.
                    instance.transform.localScale = Vector3.one;
                    var shardInventoryListElement = instance.GetComponent<ShardInventoryListElement>();
                    shardInventoryListElement.Setup(shardEntityMap.ShardId, item);
                }
            }
        }

    }

}
