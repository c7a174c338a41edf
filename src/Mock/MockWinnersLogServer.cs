/*
 * Produces fake rare-drop lists for a winners log. A Random seeded with 0 yields the same sequence
 * of item counts each run, between 1 and 4 because Next excludes its upper bound. Each response
 * has two lists with the same count, and every item is a HARD drop of value 100 named by the
 * prefix plus its index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Game;
using BattleMechs.Client.Message.AdminPanel.Info;
using BattleMechs.Client.Message.battle.League;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Core;
using Random = System.Random;

namespace Mock
{
    public class MockWinnersLogServer
    {
        private readonly Random _random = new Random(0);

        public int Count;

        public AllRareDropMessage GenerateRanodomResponse()
        {
            return GenerateResponce(_random.Next(1, 5));
        }


        public static AllRareDropMessage GenerateResponce(int numItems)
        {
            var response = new AllRareDropMessage();
            // The two lists are built separately but with identical content apart from the
            // nickname prefix.
            response.List = new Collection<RareItemsDropMessage>
                            {
                                new RareItemsDropMessage
                                {
                                    Id = "PERMANENT_GACHA",
                                    list = GenerateDropItems(numItems, "PermaGacha User"),
                                },
                                new RareItemsDropMessage
                                {
                                    Id = "LUCKY_SPIN",
                                    list = GenerateDropItems(numItems, "LuckyGacha User")
                                }
                            };
            return response;
        }


        public static Collection<DropItem> GenerateDropItems(int numItems, string userPrefix)
        {
            var items = new Collection<DropItem>();

            for (var i = 0; i < numItems; i++)
            {
                items.Add(new DropItem
                          {
                              nickname = userPrefix+i,
                              dropType = "HARD",
                              currencyCount = new IdWithLong
                                              {
                                                  id = "HARD",
                                                  value = 100
                                              }
                          });
            }
            return items;
        }
    }
}
