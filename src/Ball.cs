/*
 * Keeps one tinted, textured square for a particle and draws it as a two-triangle strip with
 * additive blending. Setting Position rebuilds the four corners BallSize either side of the point.
 * Setting Angle stores PrevPosition and then places the ball on a circle of Radius. Setting Life
 * rewrites the corner colours. Each move builds a new vertex array with default colours, so the
 * tint stays unset until Life is assigned again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Catch_A_Cold
{
  class Ball
  {
    public float Radius;
    public float Speed;
    private Vector3 position;
    public Vector3 Position
    {
      get { return position; }
      set
      {
        position = value;
        // Corners (−,−), (−,+), (+,−), (+,+) form a strip whose triangles (0,1,2) and (1,2,3)
        // cover the square, and the texture coordinates span the image once.
        vertices = new VertexPositionColorTexture[4];

        vertices[0].Position = new Vector3(position.X - BallSize, Position.Y - BallSize, Position.Z);
        vertices[0].TextureCoordinate = new Vector2(0, 0);

        vertices[1].Position = new Vector3(position.X - BallSize, Position.Y + BallSize, Position.Z);
        vertices[1].TextureCoordinate = new Vector2(0, 1);

        vertices[2].Position = new Vector3(position.X + BallSize, Position.Y - BallSize, Position.Z);
        vertices[2].TextureCoordinate = new Vector2(1, 0);

        vertices[3].Position = new Vector3(position.X + BallSize, Position.Y + BallSize, Position.Z);
        vertices[3].TextureCoordinate = new Vector2(1, 1);
      }
    }
    public Vector3 PrevPosition;
    private float angle;
    public float Angle
    {
      get { return angle; }
      set
      {
        angle = value;
        PrevPosition = Position;
        // Example: Radius 0.5 and angle 0 give sin 0 and cos 1, so Position is (−0.06, 0.44) with
        // the default BallSize; raising the angle moves the ball toward +X.
        Position = new Vector3((float)Math.Sin(angle) * Radius - BallSize, (float)Math.Cos(angle) * Radius - BallSize, Position.Z);
      }
    }
    public Color color;
    public float Direction = 1f;
    private Effect effect;
    private Texture2D BallTexture;
    private GraphicsDevice graphics;
    public int MaxLife = 130;
    public float BallSize = .06f;
    static Random rand = new Random();
    private int life;
    public int Life {
      get { return life; }
      set {
        life = value;
        // Alpha is color.A scaled by (MaxLife − life)/MaxLife: life 0 keeps full alpha, life 65 of
        // 130 with A 255 gives 0.5, and life 130 gives 0.
        vertices[0].Color = vertices[1].Color = vertices[2].Color = vertices[3].Color = new Color(color.R / 255f, color.G / 255f, color.B / 255f, (((1f * MaxLife - life) / MaxLife) * color.A) / 255f);
      }}
    VertexDeclaration VD;
    VertexPositionColorTexture[] vertices;

    public Ball(float radius, float angle, float ZDepth, Color c, Texture2D ball, Effect e)
    {
      // Written to the backing field first, because the Angle setter keeps Position.Z when it
      // places the ball.
      position.Z = ZDepth;
      // Radius is stored before Angle, so the first position already lies on the circle.
      Radius = radius;
      Angle = angle;
      color = c;
      BallTexture = ball;
      effect = e;
      graphics = ball.GraphicsDevice;
      // One generator for all balls, so balls made within the same tick still turn either way.
      int random = rand.Next(0, 2);
      if (random == 0)
        Direction = 1;
      else
        Direction = -1;

      // Corners are rewritten here to add the tint that the setter's fresh array lacks.
      vertices[0].Position = new Vector3(position.X - BallSize, Position.Y - BallSize, Position.Z);
      vertices[0].TextureCoordinate = new Vector2(0, 0);
      vertices[0].Color = color;

      vertices[1].Position = new Vector3(position.X - BallSize, Position.Y + BallSize, Position.Z);
      vertices[1].TextureCoordinate = new Vector2(0, 1);
      vertices[1].Color = color;

      vertices[2].Position = new Vector3(position.X + BallSize, Position.Y - BallSize, Position.Z);
      vertices[2].TextureCoordinate = new Vector2(1, 0);
      vertices[2].Color = color;

      vertices[3].Position = new Vector3(position.X + BallSize, Position.Y + BallSize, Position.Z);
      vertices[3].TextureCoordinate = new Vector2(1, 1);
      vertices[3].Color = color;

      VD = VertexPositionColorTexture.VertexDeclaration;
    }
    /// <summary>
    /// Radius is derived last as the XY distance from the origin, so (0.3, 0.4) gives 0.5 and later
    /// Angle changes keep the ball on that circle.
    /// </summary>
    public Ball(Vector3 position, Color c, Texture2D ball, Effect e)
    {
      Position = position;
      color = c;
      BallTexture = ball;
      effect = e;
      graphics = ball.GraphicsDevice;
      int random = rand.Next(0, 2);
      if (random == 0)
        Direction = 1;
      else
        Direction = -1;

      vertices[0].Position = new Vector3(position.X - BallSize, Position.Y - BallSize, Position.Z);
      vertices[0].TextureCoordinate = new Vector2(0, 0);
      vertices[0].Color = color;

      vertices[1].Position = new Vector3(position.X - BallSize, Position.Y + BallSize, Position.Z);
      vertices[1].TextureCoordinate = new Vector2(0, 1);
      vertices[1].Color = color;

      vertices[2].Position = new Vector3(position.X + BallSize, Position.Y - BallSize, Position.Z);
      vertices[2].TextureCoordinate = new Vector2(1, 0);
      vertices[2].Color = color;

      vertices[3].Position = new Vector3(position.X + BallSize, Position.Y + BallSize, Position.Z);
      vertices[3].TextureCoordinate = new Vector2(1, 1);
      vertices[3].Color = color;

      VD = VertexPositionColorTexture.VertexDeclaration;
      Radius = new Vector2(position.X, position.Y).Length();
    }

    /// <summary>
    /// The effect must define the TextureBlended technique and every parameter set below. Blend
    /// state returns to Opaque afterwards, but the rasterizer stays at CullNone, so the strip shows
    /// whichever way it winds.
    /// </summary>
    public void Draw(Matrix viewMatrix, Matrix worldMatrix, Matrix projectionMatrix)
    {
      graphics.RasterizerState = RasterizerState.CullNone;
      // Additive blending brightens wherever balls overlap.
      graphics.BlendState = BlendState.Additive;

      effect.CurrentTechnique = effect.Techniques["TextureBlended"];

      effect.Parameters["xView"].SetValue(viewMatrix);
      effect.Parameters["xWorld"].SetValue(worldMatrix);
      effect.Parameters["xProjection"].SetValue(projectionMatrix);
      effect.Parameters["xAmbient"].SetValue(1f);
      effect.Parameters["xEnableLighting"].SetValue(false);
      effect.Parameters["xTexture"].SetValue(BallTexture);

      foreach (EffectPass pass in effect.CurrentTechnique.Passes)
      {
        pass.Apply();

        graphics.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleStrip, vertices, 0, 2, VD);
      }

      graphics.BlendState = BlendState.Opaque;
    }
  }
}
