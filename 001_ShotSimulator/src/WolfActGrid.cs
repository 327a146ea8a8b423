/*
 * Holds a grid of standing spots for wolves, arranged as arcs at rising radius in front of this
 * transform. The grid is loaded from a JSON text asset or, in debug, generated with raycasts.
 * AreaMatrix records which object holds which cell. occupyPos snaps an object to the nearest cell
 * and, if another object has it, searches outward for a free one. Debug spheres show cells and
 * occupancy, and SaveJsonConfig writes the grid back out.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class WolfActGrid : MonoBehaviour
{
    [SerializeField] TextAsset jsonText;

    JsonConfig config;
    [SerializeField] Material[] sphereMaterials;
    public static WolfActGrid ins;
    /// <summary>
    /// posMatrix rows are arcs and can differ in length, so column indices are checked per row.
    /// </summary>
    public class AreaMatrix {
        public WolfActGrid wolfActGrid;
        /// <summary>
        /// Horizontal distance only; y is ignored.
        /// </summary>
        float calDis(Vector3 p1,Vector3 p2) {
            return Mathf.Sqrt((p1.x-p2.x)*(p1.x-p2.x)+(p1.z-p2.z)*(p1.z-p2.z));
        }
        public List<List<Vector3>> posMatrix = new List<List<Vector3>>();
        /// <summary>
        /// Maps each object to one cell key "r_c"; finding a cell's holder means scanning all
        /// values.
        /// </summary>
        public Dictionary<object, string> occupyDC = new Dictionary<object, string>();
        /// <summary>
        /// Returns true after assigning a cell to obj, or false when every cell reachable through
        /// occupied neighbors is held by others. The nearest cell wins, and on a tie the first one
        /// scanned is kept.
        /// </summary>
        public bool occupyPos(Vector3 p, object obj) {
            float minDis = float.MaxValue;
            int r = 0, c = 0;
            // find nearest position
            for (int i = 0; i < posMatrix.Count;i++) {
                for (int j = 0; j < posMatrix[i].Count; j++) {
                    var p2 = posMatrix[i][j];
                    float dis = calDis(p2, p);
                    if (dis < minDis) {
                        minDis = dis;
                        r = i;
                        c = j;
                    }
                }
            }

            // check if position is occupied
            var other = checkOccupy(r, c);
            // A cell already held by obj itself counts as free.
            if(other!=null && obj.Equals(other) == false) {
                // find occupy free position nearby, from 1~8 by bfs
                int cr = r, cc = c;
                var bfsQueue = new List<string>();
                bfsQueue.Add($"{cr}_{cc}");
                int qIndex = 1;
                bool findFree = false;
                while (true)
                {
                    for (int i = 1; i <= 8; i++)
                    {
                        if (i == 1) cc++;
                        if (i == 2) cr--;
                        if (i == 3) cc--;
                        if (i == 4) cc--;
                        if (i == 5) cr++;
                        if (i == 6) cr++;
                        if (i == 7) cc++;
                        if (i == 8) cc++;
                        if (cr >= 0 && cr < posMatrix.Count && cc >= 0 && cc < posMatrix[cr].Count)
                        {
                            var n = cr + "_" + cc;
                            if (bfsQueue.Contains(n)==false)
                            {
                                var other2 = checkOccupy(cr, cc);
                                if (other2 == null || obj.Equals(other2))
                                {
                                    // obj can occupied this position
                                    r = cr;
                                    c = cc;
                                    findFree = true;
                                    break;
                                } else {
                                    // obj can not occupied
                                    bfsQueue.Add(n);
                                }
                            }
                        }
                    }
                    // check if has find free position
                    if (findFree) bfsQueue.Clear();

                    // check if queue all visited
                    if (qIndex >= bfsQueue.Count) break;

                    // next one
                    var ss = bfsQueue[qIndex].Split('_');
                    qIndex++;
                    cr = int.Parse(ss[0]);
                    cc = int.Parse(ss[1]);
                }
                if(bfsQueue.Count > 0) return false;
            } 

            // Takes only x and z from the cell; y is left as given.
            var posFinal = posMatrix[r][c];
            p.x = posFinal.x;
            p.z = posFinal.z;
            // Releases the old cell first so each object holds at most one cell.
            releaseOccupy(obj);
            Occupy(r, c, obj);
            return true;
        }

        public object checkOccupy(int r,int c) {
            var s = $"{r}_{c}";
            foreach (var kv in occupyDC) {
                if (kv.Value.Equals(s)) return kv.Key;
            }
            return null;
        }

        /// <summary>
        /// Does nothing if obj holds no cell; otherwise frees it and turns its debug sphere back to
        /// the free color.
        /// </summary>
        public void releaseOccupy(object obj) {
            string name = null;
            occupyDC.TryGetValue(obj, out name);
            if (name == null) return;
            occupyDC.Remove(obj);
            wolfActGrid.DebugOccupySphere(name,false);
        }

        /// <summary>
        /// Overwrites any earlier key for obj. In debug drawing, a Wolf gets a line child 0.8 above
        /// it, created once and reused, that points to its cell.
        /// </summary>
        public void Occupy(int r,int c,object obj) {
            var s = $"{r}_{c}";
            occupyDC[obj] =s ;
            wolfActGrid.DebugOccupySphere(s,true);
            if (wolfActGrid.debugDrawing == false) return;
            if (obj.GetType().Equals(typeof(Wolf))) {
                Wolf w = (Wolf)obj;
                var line = w.GetComponentInChildren<WolfLineRender>();
                if(line == null) {
                    var lineGo = GameObject.Instantiate(wolfActGrid.transform.Find("WolfLineRender").gameObject, w.transform.position + Vector3.up * 0.8f, Quaternion.identity, w.transform);
                    line = lineGo.GetComponent<WolfLineRender>();
                    lineGo.SetActive(true);
                }
                line.SetDestination(posMatrix[r][c]); 
            }
        }

    }

    [System.NonSerialized]
    public AreaMatrix areaMatrix = new AreaMatrix();
    /// <summary>
    /// Private fields set to false: sphere drawing and the raycast generator run only if these
    /// values are changed in code.
    /// </summary>
    bool debugDrawing = false;
    bool debugNewAreaMatrix = false;
    /// <summary>
    /// Sets the singleton and links the matrix back to this component before loading; jsonText must
    /// be assigned.
    /// </summary>
    void Awake()
    {
        ins = this;
        areaMatrix.wolfActGrid = this;
        config = JsonConfig.Load(jsonText.text);
        if (debugNewAreaMatrix) {
            createAreaMatrix();
        } else {
            loadAreaMatrix();
        } 
    }

    /// <summary>
    /// The text form is cleared once parsed; SaveJsonConfig rebuilds it from posMatrix.
    /// </summary>
    void loadAreaMatrix() {
        var list = areaMatrix.posMatrix = config.GetPosMatrix();
        config.SetPosMatrixNull();
        for (int i = 0; i < list.Count;i++) {
            for (int j = 0; j < list[i].Count;j++) {
                Vector3 pos = list[i][j];
                DebugDrawSphere(pos,i,j);
            }
        }
    }

    /// <summary>
    /// Each arc is one row, at radius 11.5, 12.7, 13.9 and so on (steps of one sphere diameter,
    /// 1.2) up to 50.
    /// </summary>
    void createAreaMatrix() {
        float R = 0.6f; // sphere radius
        var center = transform.position;
        var centerDir = transform.forward;
        // 按半径从小到大循环遍历球体，先确定球体一圈个数
        float spA = -14;
        float spB = 16;
        float maxR = 50;
        for (float r = 11.5f; r <= maxR; r += R * 2)
        {
            // 过滤点的列表
            List<Vector3> filters = new List<Vector3>();
            // 添加到矩阵
            areaMatrix.posMatrix.Add(filters);
            // Angle step in degrees for one sphere diameter along the arc: at r = 11.5,
            // 2·asin(0.6/11.5) ≈ 5.98°, so angles from -14 to 16 give 6 points (i = 0..5).
            float span = R / r;
            float area = 2 * Mathf.Asin(span) / Mathf.PI * 180;
            for (int i = 0; ; i++)
            {
                float a = spA + area * i;
                if (a > spB) break;
                Vector3 d1 = Quaternion.AngleAxis(a, Vector3.up) * centerDir;
                Vector3 p = d1 * r;
                Vector3 pos = center + p;

                // filters
                // 前面为空
                float rayLength = 60;
                // Each ray points from the candidate back toward the center and is 60 long, past
                // the largest radius, on layer "Test". Rays at the center and at ±area/3 must all
                // miss, so a point is kept only when its width is clear.
                bool hitFromFront = Physics.Raycast(pos, Quaternion.AngleAxis(180, Vector3.up) * d1, rayLength, LayerMask.GetMask("Test"));
                if (hitFromFront == false)
                {
                    // 左前面为空
                    var op2 = Quaternion.AngleAxis(-area / 3f, Vector3.up) * p;
                    var p2 = center + op2;
                    bool hitFL = Physics.Raycast(p2, Quaternion.AngleAxis(180, Vector3.up) * (Quaternion.AngleAxis(-area / 3f, Vector3.up) * d1), rayLength, LayerMask.GetMask("Test"));
                    if (hitFL == false)
                    {
                        // 右前面为空
                        var op3 = Quaternion.AngleAxis(area / 3f, Vector3.up) * p;
                        var p3 = center + op3;
                        bool hitFR = Physics.Raycast(p3, Quaternion.AngleAxis(180, Vector3.up) * (Quaternion.AngleAxis(area / 3f, Vector3.up) * d1), rayLength, LayerMask.GetMask("Test"));
                        if (hitFR == false)
                        {
                            // 为空的记录成点
                            filters.Add(pos);
                            // 绘制该点
                            DebugDrawSphere(pos, areaMatrix.posMatrix.Count - 1, filters.Count - 1);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Alternates between RunBackPoint0 and RunBackPoint1 with a random start: a start of 0 returns
    /// point 1, then 0, then 1.
    /// </summary>
    public Vector3 GetRunBackPointAfterPounce()
    {
        if (runBackPointIndex == -1) runBackPointIndex = Random.Range(0, 2);
        runBackPointIndex++;
        return transform.Find("RunBackPoint" + runBackPointIndex % 2).position;
    }

    int runBackPointIndex = -1;

    /// <summary>
    /// The sphere is named "r_c" so DebugOccupySphere can find it. The WolfActGridCell on it
    /// removes its position from the grid when the sphere is destroyed.
    /// </summary>
    void DebugDrawSphere(Vector3 pos,int r,int c) {
        if (debugDrawing == false) return;
        var gt = Instantiate( transform.Find("Sphere").gameObject, pos, Quaternion.identity, transform);
        gt.name = r.ToString() + "_" + c.ToString();
        gt.SetActive(true);
        gt.AddComponent<WolfActGridCell>().pos = pos;
    }

    /// <summary>
    /// sphereMaterials[1] marks an occupied cell and [0] a free one.
    /// </summary>
    public void DebugOccupySphere(string name,bool occupy) {
        if (debugDrawing == false) return;
        var gt = transform.Find(name);
        gt.GetComponent<MeshRenderer>().material = occupy ? sphereMaterials[1] : sphereMaterials[0];
    }

    /// <summary>
    /// Writes only if WolfActGrid.json already exists under persistentDataPath; the jsonText asset
    /// itself is not changed.
    /// </summary>
    [ContextMenu("SaveJsonConfig")]
    void SaveJsonConfig()
    {
        config.SetPosMatrix(areaMatrix.posMatrix);
        config.Write();
        Debug.LogWarning("网格配置保存成功");
    }

    /// <summary>
    /// posMatrix text format: rows split by '\n', cells by a space, components by '_', all in
    /// invariant culture so the decimal separator is the same on every locale.
    /// </summary>
    private class JsonConfig
    {
        public string posMatrix;

        public void SetPosMatrixNull()
        {
            posMatrix = null;
        }

        public List<List<Vector3>> GetPosMatrix()
        {
            // Blank rows are skipped, but every space-separated piece must parse as three floats.
            var rows = posMatrix.Split('\n');
            List<List<Vector3>> list = new List<List<Vector3>>();
            foreach (var row in rows)
            {
                if (row.Trim().Length <= 0) continue;
                var cols = row.Split(' ');
                List<Vector3> rowList = new List<Vector3>();
                foreach (var col in cols)
                {
                    var ss = col.Split('_');
                    var ci = System.Globalization.CultureInfo.InvariantCulture;
                    Vector3 pos = new Vector3(float.Parse(ss[0], ci), float.Parse(ss[1], ci), float.Parse(ss[2], ci));
                    rowList.Add(pos);
                }
                list.Add(rowList);
            }

            return list;
        }

        public void SetPosMatrix(List<List<Vector3>> list)
        {
            // Builds the format GetPosMatrix reads. An empty row becomes an empty line, which
            // GetPosMatrix skips, so later row indices shift down by one.
            posMatrix = "";
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            for (int r = 0; r < list.Count; r++)
            {
                for (int c = 0; c < list[r].Count; c++)
                {
                    var v = list[r][c];
                    posMatrix += v.x.ToString(ci) + "_" + v.y.ToString(ci) + "_" + v.z.ToString(ci);
                    if (c < list[r].Count - 1) posMatrix += " ";
                }
                if (r < list.Count - 1) posMatrix += "\n";
            }
        }


        /// <summary>
        /// Serializes the whole object with Newtonsoft JSON, so the file holds the posMatrix string
        /// field.
        /// </summary>
        public void Write()
        {
            string path = System.IO.Path.Combine(Application.persistentDataPath, "WolfActGrid.json");
            if (!System.IO.File.Exists(path))
            {
                Debug.LogError("JsonConfig-File-NotExist");
                return;
            }

            try
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(path);
                sw.Write(Newtonsoft.Json.JsonConvert.SerializeObject(this));
                sw.Close();
            }
            catch (System.Exception e)
            {
                Debug.LogError("JsonConfig-Write-Fail");
                Debug.LogError(e.Message);
            }
        }

        /// <summary>
        /// A null result from deserializing becomes an empty config.
        /// </summary>
        public static JsonConfig Load(string jsonText)
        {
            var config = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonConfig>(jsonText);
            if (config == null) config = new JsonConfig();
            return config;
        }
    }
}
