// Stand-in for Steamworks.NET (Steamworks.SteamInventory and its ids): the user's Steam items in an in-memory
// inventory that starts empty, as nothing was bought here. Only the tests and GenerateItems put items in.
// Every call answers with a result handle whose SteamInventoryResultReady_t comes through RunCallbacks. No
// item definitions or drop rules are known here, so playtime drops and promo grants bring nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamInventory
    {
        internal static readonly List<SteamItemDetails_t> s_Items = new List<SteamItemDetails_t>();
        internal static int s_Heartbeats;
        static readonly Dictionary<int, (EResult result, SteamItemDetails_t[] items)> s_Results = new Dictionary<int, (EResult, SteamItemDetails_t[])>();
        static int s_LastResult;
        static ulong s_LastInstance;

        internal static void Reset()
        {
            s_Items.Clear();
            s_Results.Clear();
            s_Heartbeats = 0;
            s_LastResult = 0;
            s_LastInstance = 0;
        }

        // Puts a new stack into the inventory (GenerateItems, and the tests).
        internal static SteamItemDetails_t Add(SteamItemDef_t def, uint quantity)
        {
            var item = new SteamItemDetails_t { m_itemId = new SteamItemInstanceID_t(++s_LastInstance), m_iDefinition = def, m_unQuantity = (ushort)quantity };
            s_Items.Add(item);
            return item;
        }

        static SteamInventoryResult_t Result(EResult result, IEnumerable<SteamItemDetails_t> items, bool fullUpdate = false)
        {
            var handle = new SteamInventoryResult_t { m_SteamInventoryResult = ++s_LastResult };
            s_Results[handle.m_SteamInventoryResult] = (result, items.ToArray());
            if (fullUpdate) SteamAPI.Post(new SteamInventoryFullUpdate_t { m_handle = handle });
            SteamAPI.Post(new SteamInventoryResultReady_t { m_handle = handle, m_result = result });
            return handle;
        }

        public static bool GetAllItems(out SteamInventoryResult_t pResultHandle)
        {
            pResultHandle = Result(EResult.k_EResultOK, s_Items, true);
            return true;
        }

        public static bool GetResultItems(SteamInventoryResult_t resultHandle, SteamItemDetails_t[] pOutItemsArray, ref uint punOutItemsArraySize)
        {
            if (!s_Results.TryGetValue(resultHandle.m_SteamInventoryResult, out var r) || r.result != EResult.k_EResultOK) return false;
            bool fits = pOutItemsArray == null || punOutItemsArraySize >= r.items.Length;
            if (pOutItemsArray != null && fits) Array.Copy(r.items, pOutItemsArray, r.items.Length);
            punOutItemsArraySize = (uint)r.items.Length;
            return fits;
        }

        public static bool ConsumeItem(out SteamInventoryResult_t pResultHandle, SteamItemInstanceID_t itemConsume, uint unQuantity)
        {
            int i = s_Items.FindIndex(x => x.m_itemId == itemConsume);
            if (i < 0 || unQuantity == 0 || unQuantity > s_Items[i].m_unQuantity)
            {
                pResultHandle = Result(EResult.k_EResultFail, new SteamItemDetails_t[0]);
                return true;
            }
            var item = s_Items[i];
            item.m_unQuantity -= (ushort)unQuantity;
            if (item.m_unQuantity == 0) s_Items.RemoveAt(i);
            else s_Items[i] = item;
            pResultHandle = Result(EResult.k_EResultOK, new[] { item });
            return true;
        }

        public static bool TriggerItemDrop(out SteamInventoryResult_t pResultHandle, SteamItemDef_t dropListDefinition)
        {
            pResultHandle = Result(EResult.k_EResultOK, new SteamItemDetails_t[0]);
            return true;
        }

        public static bool GrantPromoItems(out SteamInventoryResult_t pResultHandle)
        {
            pResultHandle = Result(EResult.k_EResultOK, new SteamItemDetails_t[0]);
            return true;
        }

        public static bool GenerateItems(out SteamInventoryResult_t pResultHandle, SteamItemDef_t[] pArrayItemDefs, uint[] punArrayQuantity, uint unArrayLength)
        {
            var made = new List<SteamItemDetails_t>();
            for (int i = 0; i < unArrayLength; i++) made.Add(Add(pArrayItemDefs[i], punArrayQuantity == null ? 1u : punArrayQuantity[i]));
            pResultHandle = Result(EResult.k_EResultOK, made);
            return true;
        }

        public static void SendItemDropHeartbeat() { s_Heartbeats++; }
    }

    public struct SteamItemDef_t
    {
        public int m_SteamItemDef;

        public SteamItemDef_t(int value) { m_SteamItemDef = value; }
    }

    public struct SteamItemInstanceID_t
    {
        public ulong m_SteamItemInstanceID;

        public SteamItemInstanceID_t(ulong value) { m_SteamItemInstanceID = value; }

        public static bool operator ==(SteamItemInstanceID_t x, SteamItemInstanceID_t y) { return x.m_SteamItemInstanceID == y.m_SteamItemInstanceID; }
        public static bool operator !=(SteamItemInstanceID_t x, SteamItemInstanceID_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is SteamItemInstanceID_t o && o == this; }
        public override int GetHashCode() { return m_SteamItemInstanceID.GetHashCode(); }
        public override string ToString() { return m_SteamItemInstanceID.ToString(); }
    }

    public struct SteamItemDetails_t
    {
        public SteamItemInstanceID_t m_itemId;
        public SteamItemDef_t m_iDefinition;
        public ushort m_unQuantity;
    }

    public struct SteamInventoryResult_t
    {
        public int m_SteamInventoryResult;

        public static bool operator ==(SteamInventoryResult_t x, SteamInventoryResult_t y) { return x.m_SteamInventoryResult == y.m_SteamInventoryResult; }
        public static bool operator !=(SteamInventoryResult_t x, SteamInventoryResult_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is SteamInventoryResult_t o && o == this; }
        public override int GetHashCode() { return m_SteamInventoryResult; }
    }

    public struct SteamInventoryResultReady_t
    {
        public SteamInventoryResult_t m_handle;
        public EResult m_result;
    }

    public struct SteamInventoryFullUpdate_t
    {
        public SteamInventoryResult_t m_handle;
    }

    public struct SteamInventoryDefinitionUpdate_t { }
}
