/*
 * Presents a flat VertexBuffer, where X and Y values alternate, as a fixed-size collection of
 * points. The constructor builds one PointSlot per value pair, giving each slot this collection
 * and its index. The indexer, enumeration and Count all work through these slots, while locking
 * and CopyTo go straight to the buffer.
 */
using System;
using System.Drawing;
using System.Collections;
#pragma warning disable 1591

namespace App.Core
{
    // Point[]配列は内部的に2要素の値が交互に出現する値型配列に置き換えられた

    /// <summary>
    /// 座標のコレクション（ポイントのリスト）を表す
    /// </summary>
    internal class PointCollection : ICollection, IEnumerable
    {
        /// <summary>
        /// 座標値の格納配列
        /// </summary>
        protected internal VertexBuffer Source;

        /// <summary>
        /// One slot per coordinate pair; the number of slots is fixed when the collection is built.
        /// </summary>
        private PointSlot[] slots;

        /// <summary>
        /// 座標のコレクション（ポイントのリスト）を初期化する
        /// </summary>
        public PointCollection(VertexBuffer sequence)
        {
            Source = sequence;

            // ポイントリストを作成
            slots = new PointSlot[sequence.Count / 2];

            // A buffer of 7 values gives 3 slots, and the odd trailing value gets no slot.
            for (int i = 0; i < slots.Length; i++) {
                slots[i] = new PointSlot(this, i);
            }
        }
        /// <summary>
        /// 座標（ポイント）を取得または設定する
        /// </summary>
        public virtual Point this[int index] {
            get {
                return slots[index];
            }

            set {
                // The coordinates are copied into the existing slot rather than replacing it, so
                // the slot keeps its owner and index.
                slots[index].PosX = value.PosX;
                slots[index].PosY = value.PosY;
            }
        }
        /// <summary>
        /// 別のコレクションの座標をコピーする
        /// </summary>
        public virtual PointCollection CopyFrom(PointCollection other)
        {
            // The other collection must not hold more points than this one, or the indexer throws;
            // points here beyond its count keep their values.
            for(int i = 0; i < other.Count; i++) {
                this[i] = other[i];
            }

            // Returning this lets calls be chained.
            return this;
        }
        /// <summary>
        /// 座標（ポイント）の数を取得する
        /// </summary>
        public int Count {
            get {
                return slots.Length;
            }
        }
        /// <summary>
        /// 同期アクセス（スレッドセーフ）かどうかを取得する
        /// </summary>
        public bool IsSynchronized {
            get {
                return Source.IsSynchronized;
            }
        }
        /// <summary>
        /// 排他アクセスに用いるオブジェクトを取得する
        /// </summary>
        public object SyncRoot {
            get {
                return Source.SyncRoot;
            }
        }
        /// <summary>
        /// イテレータを取得する
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Enumerates the slot objects themselves, in index order.
            return slots.GetEnumerator();
        }
        /// <summary>
        /// 指定された位置から配列に要素をコピーする
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            // Copies the buffer's raw values, two per point, not Point objects.
            Source.CopyTo(array, index);
        }
    }
}
