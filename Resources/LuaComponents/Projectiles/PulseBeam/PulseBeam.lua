-- Pulse Rifle pulse: a thin line that stops at the first thing it hits and knocks players back.
PulseBeam.ProjectileType = "Line"
PulseBeam.Damage = 12
PulseBeam.Knockback = 5
PulseBeam.Lifetime = 0.1
PulseBeam.RayWidth = 0.2
PulseBeam.HasCollider = false

PulseBeam:bindConstructor(function(beam)
    local self = { this = beam }
    -- Goes on only past the owner's own colliders (its body and its shield).
    function self.OnRaycastHit(startPoint, hitPoint, collider)
        return collider.attachedRigidbody == beam.OwningPlayer.rigidbody
    end
    return self
end)
