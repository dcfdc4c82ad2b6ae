using System.Collections;
using System.Collections.Generic;

namespace TTDotNet.Engine.Vehicles
{
    /// <summary>
    /// The orders of one vehicle, in the order it carries them out. Indices start at 0.
    /// </summary>
    public class OrderList : IEnumerable<Order>
    {
        private List<Order> orders;

        public OrderList()
        {
            orders = new List<Order>();
        }

        public int Count
        {
            get { return orders.Count; }
        }

        public Order GetOrder(int index)
        {
            return orders[index];
        }

        /// <summary>
        /// The index after current, back to 0 after the last order, so the vehicle goes round its
        /// orders again and again.
        /// </summary>
        public int NextOrderNumber(int current)
        {
            return (current + 1) % orders.Count;
        }

        /// <summary>
        /// Adds the order at the end of the list.
        /// </summary>
        public void AddOrder(Order o)
        {
            orders.Add(o);
        }

        /// <summary>
        /// Inserts the order before the one at index; an index of Count adds it at the end.
        /// </summary>
        public void AddOrderAt(Order o, int index)
        {
            orders.Insert(index, o);
        }

        public IEnumerator<Order> GetEnumerator()
        {
            return orders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
