/*
 * A 3D grid whose cells hold int indices into a sample table of T values, with -1 marking an empty
 * cell. Reading a cell looks its index up in PSample, and writing a cell stores the index PSample
 * gives for the value. Cells live in the flat Element array at x + y * Size.x + z * Size.x *
 * Size.y. The bulk position setter and Clear keep the table in step with the cells by dropping
 * entries that no cell references.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel
{
    /// <summary>
    /// 通过采样表映射的体素
    /// 创建时需要一个采样表，即Voxel是Sample的索引，0表示Sample[0]，-1表示空
    /// </summary>
    public partial class StaticVoxelSampled<T> : Matrix3D<int> , IMatrix3D<T>
    {
        /// <summary>
        /// PSample is the table behind Sample; the Sample setter replaces it with a new ListSample
        /// over the given array.
        /// </summary>
        public Compress.ISample<T> PSample{get;set;}
        [Serialize]
        public T[] Sample{
            get=>PSample.Sample;
            protected set=>PSample=new Compress.ListSample<T>(value);
        }
        /// <summary>
        /// True only when every cell is -1, and also for a grid with no cells.
        /// </summary>
        public bool IsEmpty{
            get
            {
                foreach(var i in Element)
                    if(i!=-1)
                        return false;
                return true;
            }
        }
        /// <summary>
        /// Resets every cell to -1 before clearing the table, so no cell is left pointing at a
        /// removed entry.
        /// </summary>
        public override void Clear()
        {
            foreach(var i in this.Element.Index())
                this.Element[i]=-1;
            PSample.Clear();
        }

        public StaticVoxelSampled(in Geometry.Vector<int> Size,int[] Voxel,T[] Sample,bool Tiling):base(Size,Voxel,Tiling)
        {
            this.Sample = Sample;
        }
        /// <summary>
        /// New grids start with every cell empty (-1) and tiling on; without a table, a new empty
        /// ListSample is used.
        /// </summary>
        public StaticVoxelSampled(in Geometry.Vector<int> Size,Compress.ISample<T> Sample=null):base(Size,-1,true)
        {
            this.PSample = Sample??new Compress.ListSample<T>();
        }
        
        /// <summary>
        /// Empty cells report 0, the same as cells using table entry 0.
        /// </summary>
        public int VoxelIndex(int x,int y,int z)
        {
            var v=Element[x + y * Size.x + z * Size.x * Size.y];
            if(v==-1) return 0;
            else return v;
        }
        public T this[int x,int y,int z]
        {
            get 
            {
                var i=Element[x + y * Size.x + z * Size.x * Size.y];
                // Empty cells read as default(T).
                if(i==-1)
                    return default;
                else 
                    return PSample[i];
            }
            set
            {
                var index = x + y * Size.x + z * Size.x * Size.y;
                Element[index]=PSample[value];
            }
        }
        public T this[in Geometry.Vector<int> pos]{get=>this[pos.x,pos.y,pos.z];set=>this[pos.x,pos.y,pos.z]=value;}
        public T this[in Geometry.Vector<double> pos]{get=>Extension.ElementAt((IMatrix3DInf<T>)this,pos.x,pos.y,pos.z);}
        T IMatrix3DInf<T>.this[IEnumerable<Geometry.Vector<int>> pos]
        {set 
        {
            // Example: with cells [0,0,1,-1], writing a value of index 2 to the last two cells
            // gives [0,0,2,2]. The old indices are {1,-1}: -1 is dropped, and 1 is no longer
            // referenced, so table entry 1 is removed.
            var updateType=true;
            var valueIndex = PSample[value];
            var voxOld = new System.Collections.Generic.HashSet<int>();
            foreach(var v in pos) 
            {
                int index = v.x + v.y * Size.x + v.z * Size.x * Size.y;
                if(updateType) voxOld.TryAdd(Element[index]);
                Element[index]=valueIndex;
            }
            if(!updateType)
                return ;
            // Keeps only the old indices that no cell still references; -1 is never a table entry
            // and is dropped.
            foreach(var i in voxOld.ToArray()) 
            {
                if(i==-1){voxOld.Remove(i);continue;}
                foreach(var j in Element) 
                    if(j==i) 
                    {
                        voxOld.Remove(i);
                        break;
                    }
            }
            PSample.Remove(voxOld);
        }}
        IMatrix3D<T>IMatrix3DInf<T>.this[in Geometry.Vector<int> pos,bool EmptyAsRemove]
        {set=>this.Set(this.PSample,value,pos,EmptyAsRemove);}
        public IEnumerator<(Geometry.Vector<int> Key,T Value)> GetEnumerator()=>Extension.Range((IMatrix3D<T>)this).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()=>GetEnumerator();
        public IEnumerable<(Geometry.Vector<int> pos,T value)> Range(in Geometry.Vector<int> Min,in Geometry.Vector<int> Max)=>Extension.Range((IMatrix3D<T>)this,Min,Max);
        public IEnumerable<(Geometry.Vector<int> Key,T Value)> Face(byte Axis,int Position)=>Extension.Face(this,Axis,Position);
        IEnumerable<(Geometry.Vector<int> Key,T Value)>IMatrix3DInf<T>.Range(in Geometry.Vector<int> Min,in Geometry.Vector<int> Max)=>Range(Min,Max);

    }
}
