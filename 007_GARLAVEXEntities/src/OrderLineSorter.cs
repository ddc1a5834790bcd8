/*
 * Compares two order lines by Price.Value for IComparer sorts, with equal prices giving 0.
 */
namespace GARLAVEX.Entities
{
    using System.Collections;

    internal class OrderLineSorter : IComparer
    {

        private bool descending = true;

        void OrderLineSort()
        {
        }

        void OrderLineSort(bool descending)
        {
            this.descending = descending;
        }

        int IComparer.Compare(object x, object y)
        {
            OrderLine o1 = (OrderLine)x;
            OrderLine o2 = (OrderLine)y;

            // With descending left true, 5 against 8 gives -3 and returns -1, so cheaper lines
            // sort first; when false, the higher price sorts first.
            decimal result = o1.Price.Value - o2.Price.Value;
            if (result == 0)
            {
                return 0;
            }

            if (!descending)
            {
                if (result > 0)
                    return -1;
                else
                    return 1;
            }

            if (result < 0)
                return -1;
            else
                return 1;
        }
    }
}
