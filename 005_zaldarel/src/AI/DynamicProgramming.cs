/*
 * Finds least-cost paths through any state space described by Problem, and uses that search to
 * pair up two lists of strings. AStar and AStarBase64 pop states from PriorityQueue by cost so far
 * plus heuristic, store each reached state's best parent and cost in a path tree, and walk that
 * tree back from the goal. StringMatchProblem supplies pairing states whose successors are index
 * swaps that keep the mean bigram score from StringMatcher from falling, so the search stops at a
 * pairing that no swap improves. Every search calls GetStartState first, which also clears
 * StringMatchProblem's successor cache.
 */
using zaldarel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.AI{
    public static class DynamicProgramming{

        /// <summary>
        /// Extension that runs an unlimited A* search on the problem and returns the cost stored
        /// for the goal it reached: the sum of step costs along the path, without the heuristic.
        /// </summary>
        public static float PathCost<State>(this DynamicProgramming.Problem<State> problem){
            var a = new AStar<State>(problem);
            a.Search();
            return a.PathCost;
        }

        /// <summary>
        /// Min-priority queue in which an object's priority can be changed in place. Objects with
        /// equal priority share one bucket. Priorities are boxed keys of a non-generic SortedList
        /// ordered by its default comparer, so every value pushed must be comparable with the
        /// others.
        /// </summary>
        public class PriorityQueue<TObject,TValue>{
            /// <summary>
            /// Current priority of each queued object, used to find its old bucket when the
            /// priority changes.
            /// </summary>
            private Dictionary<object,object> keys = new Dictionary<object, object>();
            /// <summary>
            /// Priority to HashSet of the objects at that priority, kept sorted so the smallest
            /// priority sits at index 0.
            /// </summary>
            private SortedList sortedList = new SortedList();
            public PriorityQueue(){}
            /// <summary>値の追加.もしくは優先順位の変更</summary>
            public void Add(TObject obj,TValue value){
                object oldValue = default;
                HashSet<TObject> Ohs;
                // An object already queued is first taken out of its old bucket, then it joins the
                // bucket for the new value, which is created if missing. E.g. adding X at 5 and
                // then X at 2 leaves only the bucket {2: [X]}.
                if(!keys.ContainsKey(obj)){
                    keys.Add(obj,value);
                }else{
                    oldValue = keys[obj];
                    keys[obj] = value;
                    var hs = (HashSet<TObject>)sortedList[oldValue];
                    hs.Remove(obj);
                    // An empty bucket is dropped so that index 0 of sortedList always holds a
                    // priority that still has objects, which Pop relies on.
                    if(hs.Count == 0)
                        sortedList.Remove(oldValue);
                }

                if(sortedList.ContainsKey(value)){
                    ((HashSet<TObject>)sortedList[value]).Add(obj);
                }else{
                    Ohs = new HashSet<TObject>();
                    Ohs.Add(obj);
                    sortedList.Add(value,Ohs);
                }
            }
            /// <summary>値の追加</summary>
            public void Push(TObject obj,TValue value){
                // Push and Update both go through Add, so an object already queued is
                // re-prioritized rather than queued twice.
                Add(obj,value);
            }
            /// <summary>優先順位の変更</summary>
            public void Update(TObject obj,TValue value){
                Add(obj,value);
            }
            /// <summary>値を返して削除</summary>
            public TObject Pop(){
                // An empty queue yields default(TObject) instead of throwing; the searches check
                // IsEmpty before each pop.
                if(sortedList.Count == 0)
                    return default;
                // Takes the lowest-priority bucket; among equal priorities the object returned is
                // whichever the HashSet enumerates first, in no promised order.
                var hs = (HashSet<TObject>)sortedList.GetByIndex(0);
                var obj = default(TObject);
                foreach(var i in hs){obj=i;break;}
                hs.Remove(obj);
                // The object is forgotten entirely, so pushing it again later counts as a fresh
                // insert.
                keys.Remove(obj);
                if(hs.Count == 0)
                    sortedList.RemoveAt(0);
                return obj;
            }
            public bool IsEmpty(){
                return sortedList.Count == 0;
            }
        }

        /// <summary>
        /// Base for the searches: holds the problem and rebuilds a start-to-goal list from a parent
        /// map in which each reached state maps to (parent, cost so far).
        /// </summary>
        public class PathFinding<State>{
            public DynamicProgramming.Problem<State> problem;
            public PathFinding(DynamicProgramming.Problem<State> problem){
                this.problem = problem;
            }
            /// <summary>
            /// Follows parents from the goal back to the start, adding each parent, then reverses
            /// the list. E.g. with parents B→A and C→B, start A and goal C: [C], then B, then A,
            /// giving [A, B, C]. If the goal equals the start the result is just [goal]. Every
            /// state on the chain must be in the tree, and states are compared with Equals. A null
            /// tree gives null.
            /// </summary>
            protected List<State> GeneratePathFromPathTree(Dictionary<State, ValueTuple<State,float>> pathTree,State startState,State goalState){
                if(pathTree == null)
                    return null;
                var ret = new List<State>();
                ret.Add(goalState);
                var now = goalState;
                for(var before = startState; !now.Equals(before); now = pathTree[now].Item1){
                    ret.Add(pathTree[now].Item1);
                }
                ret.Reverse();
                return ret;
            }
            /// <summary>
            /// Same walk for trees keyed by the ToByte().ToBase64() string of each state; states
            /// are compared through those strings rather than Equals, and the stored parent states
            /// themselves are what go into the path.
            /// </summary>
            protected List<State> GeneratePathFromPathTree(Dictionary<string, ValueTuple<State, float>> pathTree, State startState, State goalState){
                if(pathTree == null)
                    return null;
                var ret = new List<State>();
                ret.Add(goalState);
                var now = goalState.ToByte().ToBase64();
                for(var before = startState.ToByte().ToBase64(); now != before; ){
                    ret.Add(pathTree[now].Item1);
                    now = pathTree[now].Item1.ToByte().ToBase64();
                }
                ret.Reverse();
                return ret;
            }
        }

        /// <summary>
        /// A* over states used directly as dictionary keys, so State's Equals and GetHashCode
        /// decide which states count as one node. GoalState, Path and PathCost read the tree left
        /// by the last search.
        /// </summary>
        public class AStar<State> : PathFinding<State>{
            /// <summary>
            /// Reached state to (best known parent, cost from start through that parent). Rebuilt
            /// by each search; the start's parent is default.
            /// </summary>
            private Dictionary<State, ValueTuple<State,float>> pathTree = null;
            /// <summary>
            /// Set only when a popped state passes IsGoalState; it stays default when the queue
            /// runs dry or a limit stops the search.
            /// </summary>
            public State GoalState{get;protected set;} = default(State);
            public AStar(Problem<State> problem) : base(problem){
            }
            public void Search(){
                Search(int.MaxValue);
            }
            /// <summary>
            /// StateCheckLimit bounds the number of reached states (tree entries, queued ones
            /// included) and is checked before each pop, so the tree can overshoot by the
            /// successors of one expansion. E.g. with limit 10 and 9 entries, one more state is
            /// expanded and may add many entries.
            /// </summary>
            public void Search(int StateCheckLimit){
                var priorityQueue = new PriorityQueue<State,float>();
                var startState = problem.GetStartState();
                // The start goes in with priority 0 and cost 0 whatever its heuristic; as the only
                // entry it is popped first anyway.
                priorityQueue.Push(startState,0);
                pathTree = new Dictionary<State, ValueTuple<State, float>>();
                pathTree.Add(startState,(default,0));
                GoalState = default(State);
                while(!priorityQueue.IsEmpty() && pathTree.Count <= StateCheckLimit){
                    var goalCandidate = priorityQueue.Pop();
                    // The goal test runs when a state is popped, not when it is first reached, so
                    // with an admissible heuristic the goal is taken only once no cheaper open
                    // route remains.
                    if(problem.IsGoalState(goalCandidate)){
                        GoalState=goalCandidate;
                        break;
                    }
                    foreach(var successor in problem.GetSuccessors(goalCandidate)){
                        // Cost from start to the successor through this parent; f adds the
                        // problem's estimate and orders the queue, while the tree stores only this
                        // cost.
                        var weightedDistance = pathTree[goalCandidate].Item2 + successor.Value;
                        var heuristic = problem.GetHeuristic(successor.Key);
                        var f = weightedDistance + heuristic;

                        // A new state is recorded and queued. A known state is re-parented and
                        // re-prioritized only if this route is strictly cheaper; because Pop
                        // removed it from the queue's keys, an already expanded state re-enters
                        // the queue this way.
                        if(!pathTree.ContainsKey(successor.Key)){
                            pathTree.Add(successor.Key,(goalCandidate,weightedDistance));
                            priorityQueue.Push(successor.Key,f);
                        }else if(weightedDistance < pathTree[successor.Key].Item2){
                            pathTree[successor.Key] = (goalCandidate,weightedDistance);
                            priorityQueue.Update(successor.Key,f);
                        }
                    }
                }
            }
            /// <summary>
            /// Same search without a state limit, giving up instead when new states stop getting
            /// closer by heuristic: a new state whose heuristic beats the best so far resets a
            /// counter to BackLimit, any other new state decrements it, and the method returns once
            /// it drops below zero. E.g. with BackLimit 2, three new states in a row without a
            /// lower heuristic end the search. Returning this way leaves GoalState at its default
            /// value, which Path checks with IsDefault.
            /// </summary>
            public void SearchBackLimited(int BackLimit){
                var priorityQueue = new PriorityQueue<State,float>();
                var startState = problem.GetStartState();
                priorityQueue.Push(startState,0);
                pathTree = new Dictionary<State, ValueTuple<State, float>>();
                pathTree.Add(startState,(default,0));
                GoalState = default(State);
                var backCount = BackLimit;
                // Starts at float.MaxValue so that the first new state sets the baseline and
                // resets the counter.
                var minHeuristic = float.MaxValue;
                while(!priorityQueue.IsEmpty()){
                    var goalCandidate = priorityQueue.Pop();
                    if(problem.IsGoalState(goalCandidate)){
                        GoalState=goalCandidate;
                        break;
                    }
                    foreach(var successor in problem.GetSuccessors(goalCandidate)){
                        var weightedDistance = pathTree[goalCandidate].Item2 + successor.Value;
                        var heuristic = problem.GetHeuristic(successor.Key);
                        var f = weightedDistance + heuristic;

                        // Only first-time states move the give-up counter; cheaper re-routes of
                        // known states leave it alone.
                        if(!pathTree.ContainsKey(successor.Key)){
                            pathTree.Add(successor.Key,(goalCandidate,weightedDistance));
                            priorityQueue.Push(successor.Key,f);
                            //limit
                            if(minHeuristic > heuristic){
                                minHeuristic = heuristic;
                                backCount = BackLimit;
                            }else if((--backCount)<0)
                                return;
                        }else if(weightedDistance < pathTree[successor.Key].Item2){
                            pathTree[successor.Key] = (goalCandidate,weightedDistance);
                            priorityQueue.Update(successor.Key,f);
                        }
                    }
                }
            }
            /// <summary>
            /// Rebuilds the path from the last search's tree without searching again; null when
            /// IsDefault reports GoalState unset.
            /// </summary>
            public List<State> Path{get{
                if(GoalState.IsDefault())
                    return null;
                return GeneratePathFromPathTree(pathTree,problem.GetStartState(),GoalState);
            }}

            /// <summary>get path list.</summary>
            public List<State> FindPath(){
                // Runs a full unlimited search first, then builds the path the same way as Path.
                Search();
                if(GoalState.IsDefault())
                    return null;
                return GeneratePathFromPathTree(pathTree,problem.GetStartState(),GoalState);
            }

            /// <summary>
            /// Returns every state the limited search reached, including states still queued, in
            /// dictionary enumeration order.
            /// </summary>
            public List<State> VisitedState(int StateCheckLimit,int BackLimit){
                Search(StateCheckLimit);
                var ret = new List<State>();
                foreach(var i in pathTree)
                    ret.Add(i.Key);
                return ret;
            }
            /// <summary>
            /// Cost from start stored for GoalState in the last search's tree, so a search must
            /// have run first.
            /// </summary>
            public float PathCost{get{
                return pathTree[GoalState].Item2;
            }}
        }
        /// <summary>
        /// The same A*, but the tree is keyed by each state's ToByte().ToBase64() string, so states
        /// giving the same string are one node even if Equals differs; the queue still holds the
        /// state objects themselves.
        /// </summary>
        public class AStarBase64<State> : PathFinding<State>{
            private Dictionary<string, ValueTuple<State, float>> pathTree = null;
            public State GoalState{get;protected set;} = default(State);
            public AStarBase64(Problem<State> problem) : base(problem){
            }
            public void Search(){
                Search(int.MaxValue);
            }
            public void Search(int StateCheckLimit){
                var priorityQueue = new PriorityQueue<State,float>();
                var startState = problem.GetStartState();
                priorityQueue.Push(startState,0);
                pathTree = new Dictionary<string, ValueTuple<State, float>>();
                pathTree.Add(startState.ToByte().ToBase64(),(default,0));
                GoalState = default(State);
                while(!priorityQueue.IsEmpty() && pathTree.Count <= StateCheckLimit){
                    var goalCandidate = priorityQueue.Pop();
                    // The popped state is converted to its key once and reused to look up the
                    // parent cost for every successor.
                    var goalCandidateBase64 = goalCandidate.ToByte().ToBase64();
                    if(problem.IsGoalState(goalCandidate)){
                        GoalState=goalCandidate;
                        break;
                    }
                    foreach(var successor in problem.GetSuccessors(goalCandidate)){
                        var successorBase64 = successor.Key.ToByte().ToBase64();
                        var weightedDistance = pathTree[goalCandidateBase64].Item2 + successor.Value;
                        var heuristic = problem.GetHeuristic(successor.Key);
                        var f = weightedDistance + heuristic;

                        if(!pathTree.ContainsKey(successorBase64)){
                            pathTree.Add(successorBase64,(goalCandidate,weightedDistance));
                            priorityQueue.Push(successor.Key,f);
                        }else if(f < pathTree[successorBase64].Item2+heuristic){
                            pathTree[successorBase64] = (goalCandidate,weightedDistance);
                            priorityQueue.Update(successor.Key,f);
                        }
                    }
                }
            }
            public List<State> FindPath(){
                Search();
                if(GoalState.IsDefault())
                    return null;
                return GeneratePathFromPathTree(pathTree,problem.GetStartState(),GoalState);
            }
            /// <summary>
            /// Each reached state is rebuilt from its key string with
            /// FromBase64().FromByte&lt;State&gt;() rather than taken from the tree's stored
            /// values.
            /// </summary>
            public List<State> VisitedState(int StateCheckLimit){
                Search(StateCheckLimit);
                var ret = new List<State>();
                foreach(var i in pathTree)
                    ret.Add(i.Key.FromBase64().FromByte<State>());
                return ret;
            }
        }

        /// <summary>
        /// Pairing of target indices with source indices, stored in both directions, plus cached
        /// derived values. It starts as the identity pairing over max(target count, source count)
        /// indices, so the longer list's extra entries pair with an index past the shorter list's
        /// end and appear as an empty string in GetState.
        /// </summary>
        public class StringMatchState : ICloneable{
            /// <summary>
            /// Target index to source index; its key set fixes Count and what EntirePossibility
            /// averages over.
            /// </summary>
            [Serialize]protected Dictionary<int, int> _targetToSource;
            /// <summary>
            /// Reverse map, updated by the indexer and read by GeyKey to find which target
            /// currently holds a source.
            /// </summary>
            protected Dictionary<int,int> _sourceToTarget;
            protected List<string> _source;
            protected List<string> _target;
            /// <summary>
            /// Cached mean score; 0 also means not computed yet, so a mean that really is 0 is
            /// recomputed on every call.
            /// </summary>
            protected float _entirePossibility = 0;
            /// <summary>
            /// Caches for GetState and ToString, cleared whenever the indexer changes the pairing.
            /// </summary>
            protected List<ValueTuple<string,string>> _state = null;
            protected string _string = null;
            /// <summary>
            /// Used only by Clone, which fills every list and map itself.
            /// </summary>
            private StringMatchState(){}
            ~StringMatchState(){}
            public StringMatchState(List<string> target,List<string> source)
            {
                _target = target;
                _source = source;
                _targetToSource = new Dictionary<int, int>();
                _sourceToTarget = new Dictionary<int, int>();
                for(int i = 0;i < Math.Max(target.Count,source.Count);i++)
                {
                    _targetToSource.Add(i,i);
                    _sourceToTarget.Add(i,i);
                }
            }
            /// <summary>
            /// Mean of matcher.GetPossibilty over every target-to-source entry, divided by Count,
            /// which includes padding indices that score 0. E.g. entries scoring 1 and 0.5 plus one
            /// padding entry give (1 + 0.5 + 0) / 3 = 0.5. Cached until the pairing changes.
            /// </summary>
            public float EntirePossibility(StringMatchProblem.StringMatcher matcher){
                if(_entirePossibility != 0)
                    return _entirePossibility;
                float sum = 0;
                foreach(var i in _targetToSource)
                    sum += matcher.GetPossibilty(i.Key,i.Value);
                sum /= Count;
                return _entirePossibility = sum;
            }
            /// <summary>
            /// Pairs the strings at each mapped index, using an empty string for an index past the
            /// end of its list.
            /// </summary>
            public List<(string,string)> GetState(){
                if(_state != null)
                    return _state;
                var ret = new List<(string, string)>();
                foreach(var i in _targetToSource)
                    ret.Add((i.Key<_target.Count?_target[i.Key]:"",i.Value<_source.Count?_source[i.Value]:""));
                return _state = ret;
            }
            /// <summary>
            /// One pair per line in ValueTuple's "(a, b)" form followed by CRLF; cached like
            /// GetState.
            /// </summary>
            public override string ToString() {
                if(_string != null)
                    return _string;
                var ret = "";
                foreach(var i in GetState())
                    ret += i.ToString() + "\r\n";
                return _string = ret;
            }
            public List<string> source{
                get{return _source;}
            }
            public List<string> target{
                get{return _target;}
            }
            /// <summary>
            /// Setting pairs target idx with source value in both maps and clears every cache. The
            /// reverse entry of idx's previous source is left as it was, so the two maps stay
            /// one-to-one only when pairs are changed in twos, as the swap in GetSuccessors does.
            /// </summary>
            public int this[int idx]{
                get{return _targetToSource[idx];}
                set{
                    _targetToSource[idx] = value;
                    _sourceToTarget[value] = idx;
                    _entirePossibility = 0;
                    _string = null;
                    _state = null;
                }
            }
            /// <summary>
            /// Target index currently paired with the given source index, or -1 when that source
            /// index is not in the reverse map.
            /// </summary>
            public int GeyKey(int value){
                if(_sourceToTarget.ContainsKey(value))
                    return _sourceToTarget[value];
                return -1;
            }
            public int Count{get{return _targetToSource.Count;}}
            /// <summary>
            /// Copies both string lists and the pairing, rebuilding the reverse map from the
            /// forward one; caches are not copied and start empty.
            /// </summary>
            public object Clone(){
                var ret = new StringMatchState();
                ret._target = new List<string>(_target);
                ret._source = new List<string>(_source);
                ret._targetToSource = new Dictionary<int, int>();
                ret._sourceToTarget = new Dictionary<int, int>();
                foreach(var i in _targetToSource){
                    ret._targetToSource.Add(i.Key,i.Value);
                    ret._sourceToTarget.Add(i.Value,i.Key);
                }
                return ret;
            }
        }

        /// <summary>
        /// Search problem over StringMatchState pairings of de-duplicated target and source lists.
        /// Every step costs 0 and the heuristic is 0, so all queued states share priority 0 and the
        /// search works as an uphill walk that ends at the first popped state with no swap keeping
        /// the mean score at least as high.
        /// </summary>
        public class StringMatchProblem : Problem<StringMatchState>{
            protected StringMatcher strMatcher;
            /// <summary>
            /// Successor lists per state, reset by GetStartState. StringMatchState does not
            /// override Equals or GetHashCode, so keys compare by reference and only the same
            /// instance hits this cache.
            /// </summary>
            protected Dictionary<StringMatchState, Dictionary<StringMatchState, float>> _successorsBuffer;
            /// <summary>
            /// The state most recently passed to IsGoalState: after a search, the goal if one was
            /// found, otherwise the last state tested.
            /// </summary>
            public StringMatchState Last { get; protected set; }
            public StringMatchState Start { get; protected set; }
            public StringMatchProblem(){

            }
            ~StringMatchProblem(){
                
            }
            public StringMatchProblem(List<string> target,List<string> source,float minPossibility)
            {
                // Duplicates are removed first, and the same de-duplicated lists go to both the
                // start state and the matcher so that their indices agree.
                var t = target.Distinct().ToList();
                var s = source.Distinct().ToList();
                Start = new StringMatchState(t,s);
                strMatcher = new StringMatcher(t,s,minPossibility);
            }
            public float GetHeuristic(StringMatchState currentState)
            {
                return 0;
            }
            /// <summary>
            /// Also clears the successor cache, so it must be called before GetSuccessors or
            /// IsGoalState; each AStar search calls it first.
            /// </summary>
            public StringMatchState GetStartState()
            {
                _successorsBuffer = new Dictionary<StringMatchState, Dictionary<StringMatchState, float>>();
                return Start;
            }
            /// <summary>
            /// Candidate pairs are the union, without duplicates, of each target's and each
            /// source's best partners from the matcher. For each pair not already in place, the
            /// state is cloned and two entries are swapped; the clone is kept, with step cost 0,
            /// only if its mean score is not below the current state's.
            /// </summary>
            public Dictionary<StringMatchState, float> GetSuccessors(StringMatchState state)
            {
                if(_successorsBuffer.ContainsKey(state))
                    return _successorsBuffer[state];
                var ret = new Dictionary<StringMatchState, float>();
                var entirePossibility = state.EntirePossibility(strMatcher);

                var targetSourcePare = new List<(int,int)>();
                foreach(var targetToSources in strMatcher.TargetToSources)
                foreach(var targetToSource in targetToSources.Value){
                    if(!targetSourcePare.Contains((targetToSources.Key,targetToSource)))
                        targetSourcePare.Add((targetToSources.Key,targetToSource));
                }
                foreach(var sourceToTargets in strMatcher.SourceToTargets)
                foreach(var sourceToTarget in sourceToTargets.Value){
                    if(!targetSourcePare.Contains((sourceToTarget,sourceToTargets.Key)))
                        targetSourcePare.Add((sourceToTarget,sourceToTargets.Key));
                }
                foreach(var successor in targetSourcePare){
                    if(state[successor.Item1]==successor.Item2)
                        continue;
                    var newState = state.Clone() as StringMatchState;
                    newState[successor.Item1] = successor.Item2;//swap
                    // Swap example: with t1→s1 and t2→s2, pair (t1, s2) sets t1→s2, then
                    // GeyKey(s2) on the original state gives t2, which takes t1's old source s1,
                    // leaving t1→s2 and t2→s1.
                    newState[state.GeyKey(successor.Item2)] = state[successor.Item1];
                    var newEntirePossibility = newState.EntirePossibility(strMatcher);
                    // Equal scores are accepted, so swaps that leave the mean unchanged also count
                    // as successors.
                    if(entirePossibility <= newEntirePossibility)
                        ret.Add(newState,0);
                }
                _successorsBuffer.Add(state,ret);
                return ret;
            }
            /// <summary>
            /// A state is a goal when it has no successors; computing them here also fills the
            /// cache that the search's following GetSuccessors call reads.
            /// </summary>
            public bool IsGoalState(StringMatchState state)
            {
                Last = state;
                var sc = GetSuccessors(state);
                if(sc.Count == 0)
                    return true;
                return false;
            }
            /// <summary>
            /// Scores every target/source pair by bigram similarity once, and keeps for each side
            /// at most kMaxMatchPair partners scoring at least minPossibility, best first.
            /// </summary>
            public class StringMatcher
            {
                private const int kMaxMatchPair = 3;
                /// <summary>
                /// Score for every (target, source) index pair within the lists; GetPossibilty
                /// reports 0 for any other pair.
                /// </summary>
                protected Dictionary<(int, int), float> _possibilties;
                protected Dictionary<int, List<int>> _targetToSources;
                protected Dictionary<int, List<int>> _sourceToTargets;
                public float GetPossibilty(int target,int source){
                    if(_possibilties != null && _possibilties.ContainsKey((target,source)))
                        return _possibilties[(target, source)];
                    return 0;
                }
                public Dictionary<int, List<int>> TargetToSources{get{return _targetToSources;}}
                public Dictionary<int, List<int>> SourceToTargets{get{return _sourceToTargets;}}
                public StringMatcher(){}
                ~StringMatcher(){}
                public StringMatcher(List<string> target,List<string> source,float minPossibility)
                {
                    _possibilties = ngramFreeMatch(target, source, 2);
                    _targetToSources = new Dictionary<int, List<int>>();
                    for(int i = 0;i < target.Count;i ++)
                        _targetToSources.Add(i, new List<int>());
                    foreach(var i in _possibilties){
                        if(i.Value >= minPossibility)
                            _targetToSources[i.Key.Item1].Add(i.Key.Item2);
                    }
                    for(int i = 0;i < target.Count;i ++)
                    {
                        // Sorted by descending score through the negated comparison and cut to
                        // kMaxMatchPair; e.g. candidates scoring 0.9, 0.4, 0.8 and 0.6 keep 0.9,
                        // 0.8 and 0.6.
                        _targetToSources[i].Sort((a, b) => 
                            -_possibilties[(i, a)].CompareTo(_possibilties[(i, b)]));
                        if(_targetToSources[i].Count > kMaxMatchPair)
                            _targetToSources[i].RemoveRange(kMaxMatchPair, _targetToSources[i].Count - kMaxMatchPair);
                    }
                    // Same filter built from the source side, so when either side has more than
                    // three candidates a pair can be kept in one list and not in the other.
                    _sourceToTargets = new Dictionary<int, List<int>>();
                    for(int i = 0;i < source.Count;i ++)
                        _sourceToTargets.Add(i, new List<int>());
                    foreach(var i in _possibilties){
                        if(i.Value >= minPossibility)
                        {
                            _sourceToTargets[i.Key.Item2].Add(i.Key.Item1);
                        }
                    }
                    for (int i = 0; i < source.Count; i++)
                    {
                        _sourceToTargets[i].Sort((a, b) => 
                            -_possibilties[(a, i)].CompareTo(_possibilties[(b, i)]));
                        if(_sourceToTargets[i].Count > kMaxMatchPair)
                            _sourceToTargets[i].RemoveRange(kMaxMatchPair, _sourceToTargets[i].Count - kMaxMatchPair);
                    }
                }
                /// <summary>
                /// For each target/source pair, greedily pairs their n-grams: first exact matches
                /// (score 1), then remaining grams scoring at least 0.3, each gram used at most
                /// once and each target gram taking the first free source gram that qualifies. E.g.
                /// "ab" against "abc" (3 and 4 bigrams): two exact matches, then "b" plus NUL
                /// against "bc" scores 0.5, and the total 2.5 is divided as below.
                /// </summary>
                protected static Dictionary<(int,int),float> ngramFreeMatch(
                    List<string> target,List<string> source,int n=2)
                {
                    Dictionary<(int,int),float> ret = new Dictionary<(int,int), float>();
                    //ngram
                    List<string[]> targetsub = new List<string[]>();
                    List<string[]> sourcesub = new List<string[]>();
                    for(int i = 0;i < target.Count;i ++)
                        targetsub.Add(ngramSubstring(target[i],n));
                    for(int i = 0;i < source.Count;i ++)
                        sourcesub.Add(ngramSubstring(source[i],n));
                    //match
                    for(int targetIdx = 0;targetIdx < target.Count;targetIdx ++)
                    {
                        var currentTargetSubs = targetsub[targetIdx];
                        //全く一緒な文字列探し
                        for(int sourceIdx = 0;sourceIdx < source.Count;sourceIdx ++)
                        {
                            var scoreValue = 0f;
                            var currentSourceSubs = sourcesub[sourceIdx];
                            var usedTargetIndex = new List<int>();
                            var usedSourceIndex = new List<int>();
                            //全く一緒やつ
                            for(int subTarget = 0;subTarget < currentTargetSubs.Length;subTarget++)
                            {
                                if(currentTargetSubs[subTarget] == "" || usedTargetIndex.Contains(subTarget))
                                    continue;
                                for(int subSource = 0;subSource < currentSourceSubs.Length;subSource ++)
                                {
                                    if(currentSourceSubs[subSource] == "" || usedSourceIndex.Contains(subSource))
                                        continue;

                                    var scre = ngramGetScore(currentTargetSubs[subTarget],currentSourceSubs[subSource]);
                                    if(scre == 1){
                                        scoreValue += scre;
                                        usedTargetIndex.Add(subTarget);
                                        usedSourceIndex.Add(subSource);
                                        break;
                                    }
                                }
                            }
                            //ちょっと一緒やつ
                            for(int subTarget = 0;subTarget < currentTargetSubs.Length;subTarget++)
                            {
                                if(currentTargetSubs[subTarget] == "" || usedTargetIndex.Contains(subTarget))
                                    continue;
                                for(int subSource = 0;subSource < currentSourceSubs.Length;subSource ++)
                                {
                                    if(currentSourceSubs[subSource] == "" || usedSourceIndex.Contains(subSource))
                                        continue;

                                    var scre = ngramGetScore(currentTargetSubs[subTarget],currentSourceSubs[subSource]);
                                    if(scre >= 0.3){
                                        scoreValue += scre;
                                        usedTargetIndex.Add(subTarget);
                                        usedSourceIndex.Add(subSource);
                                        break;
                                    }
                                }
                            }
                            // Divisor is the shorter gram count plus 0.3 per gram of length
                            // difference, so identical strings score 1; for the "ab"/"abc" case,
                            // 2.5 / (3 + 0.3) ≈ 0.76.
                            scoreValue /= Math.Min(currentTargetSubs.Length, currentSourceSubs.Length) +
                                0.3f * Math.Abs(currentTargetSubs.Length - currentSourceSubs.Length);
                            ret.Add((targetIdx,sourceIdx),scoreValue);
                        }
                    }
                    return ret;
                }
                /// <summary>
                /// Normalises the string, then returns its overlapping n-grams: n−1 NUL characters
                /// pad both ends and stand in for each run of non-letter-or-digit characters and
                /// for each lower-to-upper case change, and the text is lower-cased. E.g. "fooBar"
                /// becomes NUL foo NUL bar NUL, whose bigrams include "o" plus NUL and NUL plus
                /// "b". n must be at least 1, since Enumerable.Repeat throws on a negative count.
                /// </summary>
                protected static string[] ngramSubstring(string s,int n=2)
                {
                    string space = new string(Enumerable.Repeat<char>('\0',n-1).ToArray());
                    var rs = space;
                    for(int i = 0;i < s.Length;i ++)
                    {
                        if(i >= 1 &&  char.IsUpper(s[i]) && char.IsLower(s[i-1]))
                            rs += rs.EndsWith(space) ? "" : space; 
                        if(!char.IsLetterOrDigit(s[i]))
                            rs += rs.EndsWith(space) ? "" : space;
                        else
                            rs += s[i].ToString();
                    }
                    rs += space;
                    rs = rs.ToLower();//大文字小文字は区別しない

                    var ret = new List<string>();
                    int begin = 0,end = n;
                    while(end <= rs.Length)
                    {
                        ret.Add(rs.Substring(begin,end-begin));
                        ++begin;
                        ++end;
                    }
                    return ret.ToArray();
                }
                /// <summary>
                /// Compares position by position over the shorter length, skipping positions where
                /// both are NUL, and returns the share of compared positions that match. E.g. "ab"
                /// against "ac" gives 1 − 1/2 = 0.5; NUL plus "a" against NUL plus "a" compares
                /// only the "a" and gives 1.
                /// </summary>
                protected static float ngramGetScore(string a, string b)
                {
                    float val = 0;
                    float count = 0;
                    for(int i = 0;i < Math.Min(a.Length, b.Length);i ++)
                    {
                        if(a[i] != b[i])
                            val ++;
                        else if(a[i] == '\0')
                            continue;
                        ++count;
                    }
                    return 1 - (val / count);
                }
            }
        }
        /// <summary>
        /// Contract the searches use: a start state, a goal test, successors mapped to their step
        /// cost, and a heuristic added to cost so far to order the queue, which must not
        /// overestimate for A* to return least-cost paths.
        /// </summary>
        public interface Problem<State>{
            State GetStartState();
            bool IsGoalState(State state);
            Dictionary<State,float> GetSuccessors(State state);
            float GetHeuristic(State currentState);
        }
    }
}
