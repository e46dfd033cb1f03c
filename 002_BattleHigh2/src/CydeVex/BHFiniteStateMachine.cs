/*
 * Runs a small state machine for an owner object, where each numbered state holds up to three of
 * the owner's public methods (open, close, update) with argument arrays, found by name through
 * reflection. Each state's entry is a six-slot array indexed by the constants below. ChangeState
 * calls the old state's close method, switches the number, then calls the new state's open method,
 * and Update calls the current state's update method each time it runs. Any slot left null is
 * skipped without error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CydeVex {
    public class BHFiniteStateMachine {

        /// <summary>
        /// Slot indexes into each state's six-element array: even slots hold a MethodInfo and the
        /// next odd slot holds its argument array.
        /// </summary>
        private const int OPEN_FUNC = 0;
        private const int OPEN_ARGS = 1;
        private const int CLOSE_FUNC = 2;
        private const int CLOSE_ARGS = 3;
        private const int UPDATE_FUNC = 4;
        private const int UPDATE_ARGS = 5;

        private String id;
        public String ID {
            get { return id; }
        }

        private Object owner;
        public Object Owner {
            get { return owner; }
        }

        /// <summary>
        /// Starts at -1, which no AddState call creates by default, so the first ChangeState finds
        /// no close method to run.
        /// </summary>
        private int currentState = -1;
        public int State {
            get { return currentState; }
        }

        private List<int> states = new List<int>();
        private Dictionary<int, object[]> stateDictionary = new Dictionary<int, object[]>();

        public BHFiniteStateMachine(String id, Object owner) {
            this.id = id;
            this.owner = owner;
        }

        public void AddState(int number) {
            // Re-adding an existing number keeps its current entry, so the overloads below
            // overwrite only the slots they set.
            if (!stateDictionary.Keys.Contains(number))
            { stateDictionary.Add(number, new object[6]); }
        }

        public void AddState(int number, String openFunc, String closeFunc, String updateFunc) {
            AddState(number);
            // Type.GetMethod looks only at public methods, and a name that matches none stores
            // null, so that function is skipped later.
            stateDictionary[number][OPEN_FUNC] = this.owner.GetType().GetMethod(openFunc);
            stateDictionary[number][CLOSE_FUNC] = this.owner.GetType().GetMethod(closeFunc);
            stateDictionary[number][UPDATE_FUNC] = this.owner.GetType().GetMethod(updateFunc);
        }

        /// <summary>
        /// With the defaults, close and update names are empty and match no method, so only the
        /// open function runs. updateArgs becomes an empty array when no trailing arguments are
        /// given.
        /// </summary>
        public void AddState(int number, String openFunc, Object[] openArgs, String closeFunc = "", Object[] closeArgs = null, String updateFunc = "", params Object[] updateArgs) {
            AddState(number, openFunc, closeFunc, updateFunc);
            stateDictionary[number][OPEN_ARGS] = openArgs;
            stateDictionary[number][CLOSE_ARGS] = closeArgs;
            stateDictionary[number][UPDATE_ARGS] = updateArgs;
        }

        public void ChangeState(int newState) {
            // Order matters: the close method runs while currentState still names the state being
            // left.
            PerformFunction(CLOSE_FUNC, CLOSE_ARGS);
            currentState = newState;
            PerformFunction(OPEN_FUNC, OPEN_ARGS);
        }

        public void Update() {
            PerformFunction(UPDATE_FUNC, UPDATE_ARGS);
        }

        private bool PerformFunction(int funcIndex, int argIndex) {
            // Returns false when the current state has no entry or the slot is empty. Args may be
            // null, which suits a method with no parameters.
            if (stateDictionary.Keys.Contains(currentState) &&
                stateDictionary[currentState][funcIndex] != null) {
                ( stateDictionary[currentState][funcIndex] as MethodInfo).Invoke(owner, (Object[]) stateDictionary[currentState][argIndex]);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes all states but leaves currentState unchanged, so later calls do nothing until
        /// states are added again.
        /// </summary>
        public void Clear() { stateDictionary.Clear(); }
    }
}
