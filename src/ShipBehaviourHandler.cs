/*
 * Owns a ship's current order and runs it on a timer. At each interval HandleOrder either executes
 * the order or, once the order reports finished, asks it for a replacement and switches to that.
 * GiveOrder cleans up the previous order, installs the new one, raises OnOrderStarted and handles
 * the new order at once. It also adds the StanceHandler that auto-rotates the ship.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShipBehaviourHandler : MonoBehaviour {
    public Action<Order.Type> OnOrderStarted = (a) => {};
    public Action<Ship, Order.Type> OnOrderComplete = (a, b) => {};
    public Order currentOrder;
    public Order.Type currentType;

    public WeaponComponent.TargetRule[] rules;

    private Ship ship;
    private ShipPathfinder pathfinder;
    private WeaponComponentHandler weaponHandler;
    private TargetingHandler targetingHandler;

    void Awake() {
        currentOrder = new OrderNone(ship);
        ship = GetComponent<Ship>();
        pathfinder = GetComponent<ShipPathfinder>();
        weaponHandler = GetComponent<WeaponComponentHandler>();
        targetingHandler = GetComponent<TargetingHandler>();

        // Subscribed here and removed in OnDestroy, so each game start resets the ship to no
        // order.
        GameStateManager.OnGameStart += Reset;

        // The added StanceHandler receives this component's target rules.
        gameObject.AddComponent<StanceHandler>().rules = rules;

        currentOrder = new OrderNone(ship);
    }

    void OnDestroy() {
        GameStateManager.OnGameStart -= Reset;
    }

    void Start() {
        StartCoroutine(HandleOrderOnInterval());
    }

    void Update() {
        currentType = currentOrder.GetOrderType();
    }

    private void Reset() {
        GiveOrder(Order.Type.None);
    }

    private IEnumerator HandleOrderOnInterval() {
        while (true) {
            HandleOrder();
            // Orders run once per shipAiRefreshRate seconds rather than every frame.
            yield return new WaitForSeconds(AiConfig.instance.shipAiRefreshRate);
        }
    }

    public void GiveOrder(Order.Type orderType, List<Vector3> path = null, GameObject target = null) {
        Order newOrder = Order.CreateOrder(ship, orderType, path, target);

        GiveOrder(newOrder);
    }

    public void GiveOrder(TemporaryOrder potentialOrder) {
        Order newOrder = Order.CreateOrder(ship, potentialOrder.orderType, potentialOrder.drawnPath, potentialOrder.target);

        GiveOrder(newOrder);
    }

    public void GiveOrder(Order newOrder) {
        if (currentOrder != null) {
            currentOrder.Cleanup();
        }

        currentOrder = newOrder;
        
        OnOrderStarted(currentOrder.GetOrderType());

        HandleOrder();
    }

    private void HandleOrder() {
        // An idle order is never checked or executed.
        if (currentOrder is OrderNone) {
            return;
        }

        if (currentOrder.CheckFinished()) {
            FinishOrder();
        } else {
            currentOrder.ExecuteOrder();
        }
    }

    private void FinishOrder() {
        // The replacement is taken before Cleanup, because Cleanup clears the pathfinder path that
        // some replacements reuse.
        Order newOrder = currentOrder.GetReplacementOrder(ship);

        OnOrderComplete(ship, currentOrder.GetOrderType());

        currentOrder.Cleanup();

        // Set to null so that GiveOrder does not clean up the finished order a second time.
        currentOrder = null;
        GiveOrder(newOrder);
    }

    public Vector3[] GetDrawPath() {
        if (currentOrder != null) {
            return currentOrder.GetDrawPath();
        }

        return new Vector3[0];
    }
}
